/*
 * A header cell that cannot be selected, with a bold, wrapping summary above a one-line
 * description in the asset colour "Color0". UpdateData fills both labels and reads them out as one
 * accessibility label. It ignores the call if either string is null or the cell is disposed.
 * Layout sizes the summary to its wrapped height and places the description 1 pt below it.
 */
using System;
using UIKit;
using CoreGraphics;
using EltaTo.Utilities;
using Foundation;
using AppTrackingTransparency;

namespace EltaTo.iOS.Views
{
	[Register ("SummaryHeaderCell")]
	public class SummaryHeaderCell : UITableViewCell
	{
		private UILabel _summary;
        private UILabel _description;
       
        public static readonly NSString CellId = new NSString ("SummaryHeaderCell");

        private bool IsDisposed { get; set; }

        [Preserve(Conditional = true)]
		public SummaryHeaderCell (IntPtr ptr) : base (ptr)
		{
            if (IsDisposed)
                return;
			
			_summary = new UILabel () { 
				Font = WebViewManager.Instance.GetCustomFont(WebViewManager.FontBold, 17), 
                TranslatesAutoresizingMaskIntoConstraints = true,
                Lines = 0,
				LineBreakMode = UILineBreakMode.WordWrap
			};
            _description = new UILabel () { 
                Font = WebViewManager.Instance.GetCustomFont(WebViewManager.FontMedium, 14), 
                TextColor = UIColor.FromName("Color0"), 
                TranslatesAutoresizingMaskIntoConstraints = true, 
                Lines = 1
            };
			
			SelectionStyle = UITableViewCellSelectionStyle.None;
			BackgroundColor = UIColor.White;

			AddSubviews (new [] { _description, _summary });
		}

		public override void LayoutSubviews ()
		{
			base.LayoutSubviews ();
			
            TranslatesAutoresizingMaskIntoConstraints = true;

            var margin = 9.0F;

            // The width is set first so the summary wraps within it when sized.
            _summary.Frame = new CGRect(15, margin, UIScreen.MainScreen.Bounds.Width - 15, 0);
            _summary.SizeToFit ();
            // SizeToFit can narrow the frame, so the width is set back to the screen width less 15
            // and only the fitted height is kept; on a 375 pt screen the summary spans 15 to 375.
            _summary.Frame = new CGRect(15, margin, UIScreen.MainScreen.Bounds.Width - 15, _summary.Bounds.Height);
            // The description keeps a single line at its own fitted width.
            _description.SizeToFit ();
            _description.Frame = new CGRect (15, _summary.Frame.Bottom + 1, _description.Bounds.Width, _description.Bounds.Height);
		}
		
		public void UpdateData (string summary, string description)
		{
            if (IsDisposed)
                return;
            // Both strings are needed; if either is null, both labels keep their earlier text.
            if (summary == null || description == null)
                return;
            _summary.Text = summary;
            _description.Text = description;
            
            // Reads out as "Summary. Description".
            AccessibilityLabel = string.Format ("{0}. {1}", summary, description);
            AccessibilityHint = "Not a link";
		}

		protected override void Dispose (bool disposing)
		{
			if (disposing)
	        {
		        _summary.Dispose();
		        _description.Dispose();
	        }
			// Set after the labels are disposed, so a later UpdateData returns early.
			IsDisposed = true;
			
			base.Dispose (disposing);
		}
	}
}
