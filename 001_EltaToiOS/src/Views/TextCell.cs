/*
 * A settings row that shows a name on the left and a right-aligned gray value. Both labels are
 * placed by hand in LayoutSubviews, and the row is filled through UpdateData from a TextSetting.
 */
using System;
using UIKit;
using static EltaTo.Settings;

namespace EltaTo.iOS.Views
{
	[Foundation.Register("TextCell")]
	public class TextCell : UITableViewCell
	{
        #region Constants

        /// <summary>
        /// The detail label is this wide, and the title gets the cell width minus twice this.
        /// </summary>
        private const int DETAIL_WIDTH = 120;

        #endregion

        #region Variables

        UILabel _title = new UILabel();
        UILabel _detail = new UILabel();

        #endregion

        #region Properties

        public static readonly Foundation.NSString CellId = new Foundation.NSString("SC_TextCell");

        #endregion

        public TextCell(IntPtr ptr) : base (ptr)
		{
            _detail.TextAlignment = UITextAlignment.Right;
            _detail.TextColor = UIColor.DarkGray;
            // Tapping gives no highlight, but taps still reach the table source.
            SelectionStyle = UITableViewCellSelectionStyle.None;
            ContentView.AddSubviews(_title, _detail);
        }

        #region Overrides

        public override void LayoutSubviews()
        {
            base.LayoutSubviews();

            var rect = base.Bounds;

            // For example, a 375 by 44 cell gets a detail 120 wide with its center at 375 − 20 −
            // 60 = 295, so it ends 20 points from the right edge.
            _detail.Bounds = new CoreGraphics.CGRect(0, 0, DETAIL_WIDTH, rect.Width);
     
            var detailCenterX = rect.Width - 20 - (_detail.Bounds.Width / 2);
            _detail.Center = new CoreGraphics.CGPoint(detailCenterX, rect.Height/2);

            // In the same cell the title is 375 − 240 = 135 wide and centered at 15 + 67.5 = 82.5,
            // so it starts 15 points from the left.
            _title.Bounds = new CoreGraphics.CGRect(0, 0, rect.Width-(DETAIL_WIDTH * 2), rect.Width*2);

            var titleCenterX = 15 + (_title.Bounds.Width / 2);
            _title.Center = new CoreGraphics.CGPoint(titleCenterX, _detail.Center.Y);
            _title.TextAlignment = UITextAlignment.Left;
        }

        #endregion

        #region Members

        public void UpdateData(TextSetting setting)
        {
            this._title.Text = setting.Name;
            // A row without a value, such as Clear history, shows no detail.
            this._detail.Text = setting.Value;
        }

        #endregion

        #region Event Handlers

        protected override void Dispose(bool disposing)
        {
            // The label references are dropped before the base class disposes the cell.
            this._title = null;
            this._detail = null;

            base.Dispose(disposing);
        }

        #endregion
    }
}
