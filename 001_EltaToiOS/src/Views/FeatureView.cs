/*
 * Shows a white 50 pt bar with a title on the left and round Yes and No buttons on the right. Each
 * layout pass also adds a 100x50 white block to the superview and rebuilds a thin top border,
 * first removing the ones from the previous pass. The bar then adds itself to its superview again.
 * Button and border positions come from the main screen's width, not the bar's own width. Destroy
 * hides every subview without removing anything.
 */
using CoreGraphics;
using EltaTo.Utilities;
using Foundation;
using UIKit;

namespace EltaTo.iOS.Views
{
    public class FeatureView : UIView
    {
	    [Preserve(Conditional = true)]
        public UIButton YesButton;
        [Preserve(Conditional = true)]
        public UIButton NoButton;
        private UILabel _title;
        private UIView _border;
        private UIView _topBorder;

        public FeatureView(string titleText)
        {
	        BackgroundColor = UIColor.White;
	        
            YesButton = new UIButton(UIButtonType.System) { TranslatesAutoresizingMaskIntoConstraints = false };
            AddSubview(YesButton);
            NoButton = new UIButton(UIButtonType.System) { TranslatesAutoresizingMaskIntoConstraints = false };
            AddSubview(NoButton);

            YesButton.WhenBackground(UIColor.Clear);
            YesButton.SetTitle("Yes", UIControlState.Normal);
            YesButton.Font = WebViewManager.Instance.GetCustomFont(WebViewManager.FontMedium, 15);
            YesButton.SetTitleColor(UIColor.Black, UIControlState.Normal);
            YesButton.Layer.BorderColor = UIColor.FromRGB(211, 213, 217).CGColor;
            YesButton.Layer.BorderWidth = 1;
            // The buttons are laid out 30x30, so a radius of 15 (half of 30) makes each one a
            // circle.
            YesButton.Layer.CornerRadius = 15;
            NoButton.WhenBackground(UIColor.Clear);
            NoButton.SetTitle("No", UIControlState.Normal);
            NoButton.Font = WebViewManager.Instance.GetCustomFont(WebViewManager.FontMedium, 15);
            NoButton.SetTitleColor(UIColor.Black, UIControlState.Normal);
            NoButton.Layer.BorderColor = UIColor.FromRGB(211, 213, 217).CGColor;
            NoButton.Layer.BorderWidth = 1;
            NoButton.Layer.CornerRadius = 15;

            _title = new UILabel { Font = WebViewManager.Instance.GetCustomFont(WebViewManager.FontMedium, 15), TextColor = UIColor.Black, TranslatesAutoresizingMaskIntoConstraints = true, Text = titleText };
            AddSubview(_title);
        }

        public override void LayoutSubviews()
        {
            var borderHeight = 50;

	        // Layout here is by frame: the bar's own frame is set below.
	        TranslatesAutoresizingMaskIntoConstraints = true;

            // Example: superview width 375 gives x = 375 - 100 - 10 = 265 for a 100x50 white
            // block, level with the bottom 50 pt of this view in the superview.
            var x = Superview.Frame.Width - (borderHeight * 2) - 10.0F;
            var y = Frame.Bottom - borderHeight;
            // Each layout pass replaces the border views of the previous one.
            _border?.RemoveFromSuperview();
            // Kept in _border so the next pass can remove this block before adding a new one.
            var border = _border = new UIView(new CGRect(x, y, borderHeight * 2, borderHeight));
            border.BackgroundColor = UIColor.White;
            Superview.AddSubview(border);
			AddTopBorder();

            _title.SizeToFit();
            // The title is centred in the 50 pt height; for example, a label 18 pt tall gets y =
            // (50 - 18) / 2 = 16.
            _title.Frame = new CGRect(10, (borderHeight - _title.Bounds.Height) / 2, _title.Bounds.Width, _title.Bounds.Height);
            // On a 375 pt screen Yes sits at x 275 and No at x 325, each 30 pt wide. With a 50 pt
            // bar, y is 50 - 50 + 10 = 10, which centres the 30 pt buttons.
            YesButton.Frame = new CGRect(UIScreen.MainScreen.Bounds.Width - borderHeight * 2, Frame.Height - border.Bounds.Height + 10, borderHeight - 20 , 50 - 20);
            NoButton.Frame = new CGRect(UIScreen.MainScreen.Bounds.Width - 50, Frame.Height - border.Bounds.Height + 10, borderHeight - 20, 50 - 20);
            Frame = new CGRect(Frame.Location, new CGSize(Frame.Width, borderHeight));
            // Adding a view that is already a subview moves it to the front, so the bar ends up
            // above the block added just before.
            Superview.AddSubview(this);

            SetNeedsDisplay();
        }

        public void AddTopBorder()
        {
            _topBorder?.RemoveFromSuperview();
            // A 1 pt line that stops 100 pt short of the screen's right edge, where the buttons
            // are.
            _topBorder = new UIView(new CGRect(0, 0, UIScreen.MainScreen.Bounds.Width - 100, 1));
            _topBorder.BackgroundColor = UIColor.FromRGB(240, 241, 243);
	        AddSubview(_topBorder);
        }
        
        public void Destroy()
        {
	        // Only hides the subviews: the bar and the white block stay in the view tree.
	        Subviews.ForEach(it => it.Hidden = true);
        }
        
        protected override void Dispose(bool disposing)
        {
	        if (disposing)
	        {
		        YesButton.Dispose();
		        NoButton.Dispose();
		        _title.Dispose();
	        }
	        base.Dispose(disposing);
        }
    }
}
