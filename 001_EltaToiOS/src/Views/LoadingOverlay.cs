/*
 * Shows a translucent black overlay with a spinner and a "Loading..." label. Both are placed once,
 * from the frame passed to the constructor, and the overlay resizes with its superview through
 * autoresizing. Show brings it to the front, starts the spinner and fades it in; Hide sends it to
 * the back and fades it out, stopping the spinner only once the fade ends. The fades run on the
 * main thread; the superview calls run on the caller's thread. Dispose stops and detaches both
 * subviews and drops the references to them.
 */
using System;
using CoreGraphics;
using EltaTo.Utilities;
using UIKit;

namespace EltaTo.iOS.Views
{
    public class LoadingOverlay : UIView
    {
        private UIActivityIndicatorView activitySpinner;
        private UILabel loadingLabel;

        public LoadingOverlay(CGRect frame) : base(frame)
        {
            // configurable bits
            BackgroundColor = UIColor.Black;
            // At 0.7 alpha the content underneath stays faintly visible.
            Alpha = 0.7f;
            AutoresizingMask = UIViewAutoresizing.FlexibleDimensions;

            // derive the center x and y
            nfloat centerX = frame.Width / 2;
            // Both subviews are placed around a point 50 pt above the frame's centre; a 320x568
            // frame gives (160, 234).
            nfloat centerY = (frame.Height / 2) - 50;

            activitySpinner = new UIActivityIndicatorView(UIActivityIndicatorViewStyle.White) {
                AutoresizingMask = UIViewAutoresizing.FlexibleMargins
            };
            // The spinner keeps its own size for its style, centred horizontally, with its bottom
            // 20 pt above that point.
            activitySpinner.Frame = new CGRect (
                    centerX - (activitySpinner.Frame.Width / 2),
                    centerY - activitySpinner.Frame.Height - 20,
                    activitySpinner.Frame.Width,
                    activitySpinner.Frame.Height);
            AddSubview (activitySpinner);

            loadingLabel = new UILabel () {
                Text = "Loading...",
                TranslatesAutoresizingMaskIntoConstraints = true,
                BackgroundColor = UIColor.Clear,
                TextColor = UIColor.White,
                Font = UIFont.FromName(AppConstants.FontLight, 16),
                TextAlignment = UITextAlignment.Center,
                Lines = 2,
                Frame = new CGRect(0, 0, 150, 44)
            };
            // Sizing here only measures the text height. The frame below keeps that height plus 8
            // pt, but sets the width back to 150.
            loadingLabel.SizeToFit();
            // Positioned from the frame passed in, 150 wide and centred on it, just below the
            // centre point.
            loadingLabel.Frame = new CGRect(
	            centerX - (150 / 2), 
				centerY + 8, 
				150,
				loadingLabel.Bounds.Height + 8);
            
            loadingLabel.AccessibilityLabel = loadingLabel.Text;
            loadingLabel.AccessibilityTraits = UIAccessibilityTrait.StaticText;

            // add the label as a subview
            AddSubview (loadingLabel);
        }
        
        public void Show ()
        {
            // Uses Superview without a null check, so the overlay must be added to a view before
            // Show is called.
            Superview.BringSubviewToFront (this);
            activitySpinner.StartAnimating ();
            UIApplication.SharedApplication.InvokeOnMainThread(() =>
            {
	            UIView.Transition (
	                this, 0.1, UIViewAnimationOptions.TransitionCrossDissolve, 
	                () => { this.Hidden = false; }, 
	                null);
            });
        }

        public void Hide ()
        {
	        this.Superview?.SendSubviewToBack(this);
			UIApplication.SharedApplication.InvokeOnMainThread(() =>
			{
				UIView.Transition(
				this, 0.1, UIViewAnimationOptions.TransitionCrossDissolve,
				() => { this.Hidden = true; },
				() => {
					// Stopping only in the completion keeps the spinner turning while the overlay
					// fades out.
					this.activitySpinner?.StopAnimating();
				});
			});
        }

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				this.activitySpinner?.StopAnimating();
				this.activitySpinner?.RemoveFromSuperview();
				this.loadingLabel?.RemoveFromSuperview();
				// The null-conditional calls in Hide still work after these references are
				// cleared.
				activitySpinner = null;
				loadingLabel = null;
			}

			base.Dispose(disposing);
		}
    }
}
