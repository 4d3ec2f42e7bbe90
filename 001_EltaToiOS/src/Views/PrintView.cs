/*
 * Shows a 41 pt white strip holding a full-width "Printable Version" button, with light-gray 1 pt
 * lines at its top and, in the superview, at its bottom. PrintButton is public so the owner can
 * attach the print action. Layout needs a superview and adds the strip to it again on every pass.
 * Destroy removes the strip itself from its superview.
 */
using System;
using EltaTo.Utilities;
using Foundation;
using UIKit;

namespace EltaTo.iOS.Views
{
	public class PrintView : UIView
	{
		[Preserve(Conditional = true)]
		public UIButton PrintButton;
		private UIView _border;
		private UIView _topBorder;

		public PrintView()
		{
			BackgroundColor = UIColor.White;

			// Public so the owner can attach the print action.
			PrintButton = new UIButton(UIButtonType.System) { TranslatesAutoresizingMaskIntoConstraints = false };
			AddSubview(PrintButton);

			PrintButton.WhenBackground(UIColor.White);
			PrintButton.SetTitle("Printable Version", UIControlState.Normal);
			PrintButton.Font = WebViewManager.Instance.GetCustomFont(WebViewManager.FontRegularItalic, 14);
			PrintButton.SetTitleColor(UIColor.Black, UIControlState.Normal);
		}

		/// <summary>
		/// Each layout pass replaces the border views of the previous one. The height is fixed at 41:
		/// a 40 pt button plus a 1 pt border.
		/// </summary>
		public override void LayoutSubviews()
		{
			var borderHeight = 1;
			_border?.RemoveFromSuperview();
			// Kept in _border so the next pass removes this line before adding a new one.
			_border = new UIView(new CoreGraphics.CGRect(0, Frame.Height - borderHeight, Frame.Width, borderHeight));
			_border.BackgroundColor = UIColor.FromRGB(240, 241, 243);
			Superview.AddSubview(_border);
			AddTopBorder();
			Frame = new CoreGraphics.CGRect(Frame.Location, new CoreGraphics.CGSize(Frame.Width, 41));

			// The button takes the main screen's width, not the strip's, and the top 40 pt of the
			// strip's 41.
			PrintButton.Frame = new CoreGraphics.CGRect(0, 0, UIScreen.MainScreen.Bounds.Width, 40);

			// Adding the strip again moves it in front of the line just added to the same
			// superview.
			Superview.AddSubview(this);

			SetNeedsDisplay();
		}
		public void AddTopBorder()
		{
			_topBorder?.RemoveFromSuperview();
			_topBorder = new UIView(new CoreGraphics.CGRect(0, 0, UIScreen.MainScreen.Bounds.Width, 1));
			_topBorder.BackgroundColor = UIColor.FromRGB(240, 241, 243);
			AddSubview(_topBorder);
		}

		public void Destroy()
		{
			RemoveFromSuperview();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				PrintButton.Dispose();
			}

			base.Dispose(disposing);
		}
	}
}
