using Foundation;
using UIKit;

namespace EltaTo.iOS.WebControllers
{
    partial class GalmerexWebViewController
    {
        [Outlet]
        UIView browserContainer { get; set; }

        [Outlet]
        UITextField lookupLabel { get; set; }

        [Outlet]
        UIButton webRetryButton { get; set; }

        [Outlet]
        UIButton webLaunchButton { get; set; }

        OrientationChangeObserver changeObserver;

        /// <summary>
        /// No nib ships with the app, so the outlets are made here as the nib would: the browser
        /// fills the content, and the retry and launch buttons stay hidden until a load fails.
        /// </summary>
        public override void LoadView()
        {
            base.LoadView();

            browserContainer = new UIView(View.Bounds);
            lookupLabel = new UITextField { Hidden = true };
            webRetryButton = new UIButton(UIButtonType.System) { Hidden = true };
            webRetryButton.SetTitle("Retry", UIControlState.Normal);
            webRetryButton.TouchUpInside += (sender, e) => RetryFailed();
            webLaunchButton = new UIButton(UIButtonType.System) { Hidden = true };
            webLaunchButton.SetTitle("Open in Safari", UIControlState.Normal);
            webLaunchButton.TouchUpInside += (sender, e) => LaunchFailedExternal();
            ContainerView.AddSubviews(browserContainer, lookupLabel, webRetryButton, webLaunchButton);
            changeObserver = new OrientationChangeObserver(SetOrientation);
        }
    }
}
