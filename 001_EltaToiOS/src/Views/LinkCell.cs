/*
 * A settings table cell that shows one link setting's display name, with a 1 pt light-gray line
 * along its top and bottom edges. The table creates it by its registered name through the IntPtr
 * constructor. UpdateData sets the title and the accessibility text. Dispose sets IsDisposed,
 * after which UpdateData returns without touching the disposed label.
 */
using System;
using UIKit;
using CoreGraphics;
using static EltaTo.Settings;
using Foundation;

namespace EltaTo.iOS.Views
{
	[Register ("LinkCell")]
	public class LinkCell : UITableViewCell
	{
        private UILabel _title;
        private UIView _topBorder;
        private UIView _bottomBorder;
       
        /// <summary>
        /// The reuse identifier, matching the Register name.
        /// </summary>
        public static readonly NSString CellId = new NSString ("LinkCell");

        private bool IsDisposed { get; set; }

        [Preserve(Conditional = true)]
		public LinkCell (IntPtr ptr) : base (ptr)
		{
            if (IsDisposed)
                return;
            
            _title = new UILabel () { 
                Font = UIFont.PreferredBody, 
                TextColor = UIColor.Black, 
                TranslatesAutoresizingMaskIntoConstraints = true 
            };
			
			SelectionStyle = UITableViewCellSelectionStyle.None;
			BackgroundColor = UIColor.White;

			AddSubviews (new [] { _title });
		}

		public override void LayoutSubviews ()
		{
			base.LayoutSubviews ();
			
            // The title is centred in a fixed 64 pt band, not in the cell's real height; for
            // example, a 20 pt tall label gets y = 22.
            var borderHeight = 64f;
            
            TranslatesAutoresizingMaskIntoConstraints = true;
            // Each layout pass replaces the border views of the previous one.
            _topBorder?.RemoveFromSuperview ();
            _bottomBorder?.RemoveFromSuperview ();
            _topBorder = new UIView (new CGRect (0, 0, UIScreen.MainScreen.Bounds.Width, 1));
			_topBorder.BackgroundColor = UIColor.LightGray;
            ContentView.AddSubview (_topBorder);
            
            // The bottom line uses the cell's current height, so it stays on the lower edge
            // whatever the row height is.
            _bottomBorder = new UIView (new CGRect (0, Frame.Height - 1, UIScreen.MainScreen.Bounds.Width, 1));
			_bottomBorder.BackgroundColor = UIColor.LightGray;
            ContentView.AddSubview (_bottomBorder);
            
            _title.SizeToFit ();
            _title.Frame = new CGRect(16, (borderHeight - _title.Bounds.Height) / 2, _title.Bounds.Width, _title.Bounds.Height);
		}
		
		public void UpdateData (LinkSetting setting)
		{
            if (IsDisposed)
                return;
			// A null setting leaves whatever the cell showed before.
			if (setting == null)
                return;
            
            _title.Text = setting.DisplayName;
            
            // A setting named X is read out as "X row".
            AccessibilityLabel = string.Format ("{0} row", _title.Text);
            AccessibilityHint = "Double tap to view";
		}

		protected override void Dispose (bool disposing)
		{
			if (disposing)
            {
	            _title.Dispose();
            }
			// Set after the label is disposed, so later UpdateData calls return early.
			IsDisposed = true;
			
			base.Dispose(disposing);
		}
	}
}
