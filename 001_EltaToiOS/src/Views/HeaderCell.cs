/*
 * Table header view that shows one line of dark gray text. The label is added in the handle
 * constructor, framed in LayoutSubviews with 15-point side margins, and filled by UpdateData.
 */
using System;
using CoreGraphics;
using EltaTo.iOS.Extensions;
using Foundation;
using UIKit;


namespace EltaTo.iOS.Views
{
    [Register("HeaderCell")]
    public class HeaderCell : UITableViewHeaderFooterView
    {
        public static readonly NSString CellId = new NSString("HeaderCell");

        private UILabel _description = new UILabel { TextColor = UIColor.DarkGray };

        public HeaderCell(IntPtr handle) : base(handle)
        {
            ContentView.AddSubview(_description);
        }

        public override void LayoutSubviews()
        {
            base.LayoutSubviews();
            // For example, a width of 320 gives a label starting at x 15, 290 points wide and as
            // tall as the header.
            _description.Frame = new CGRect(15, 0, Bounds.Width - 30, Bounds.Height);
        }

        public void UpdateData(string description)
        {
            _description.Text = description;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _description.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
