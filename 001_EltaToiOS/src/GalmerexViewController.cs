/*
 * Gives every screen a background view holding the logo and a content container, both sized to the
 * view's bounds when it loads. It also adds a Home bar button and reports ScreenName as a page
 * view. Subclasses supply ScreenName and place their content in ContainerView.
 */
using System;
using UIKit;

using EltaTo.Interfaces;
using EltaTo.Managers;
using EltaTo.iOS.Views;

namespace EltaTo.iOS
{
    /// <summary>
    /// Base of the app's screens: a background with the logo, a container for the content, the
    /// Home button and the page view sent to analytics.
    /// </summary>
    public abstract partial class GalmerexViewController : UIViewController, IScreenView
    {
        protected UIFont _fontSystemRegular15 = UIFont.SystemFontOfSize(15);
        protected UIFont _fontSystemBold17 = UIFont.BoldSystemFontOfSize(17);

        public GalmerexViewController()
        {
        }

        public GalmerexViewController(IntPtr handle) : base(handle)
        {
        }

        public abstract string ScreenName { get; }

        public UIView BackgroundView { get; } = new UIView();

        public UIImageView BackgroundLogo { get; } = new UIImageView();

        public UIView ContainerView { get; } = new UIView();

        public LoadingOverlay LoadingOverlay { get; set; }

        public bool StatusBarNeedsShow { get; set; }

        public bool ActionBarVisible
        {
            // The bar is hidden when the value is false, with animation. Outside a navigation
            // controller, setting this does nothing.
            set { NavigationController?.SetNavigationBarHidden(!value, true); }
        }

        public override void ViewDidLoad()
        {
            base.ViewDidLoad();
            BackgroundView.Frame = ContainerView.Frame = View.Bounds;
            BackgroundView.AddSubview(BackgroundLogo);
            // ContainerView is added after BackgroundView, so the content draws above the logo.
            View.AddSubviews(BackgroundView, ContainerView);
            NavigationItem.RightBarButtonItem = new UIBarButtonItem("Home", UIBarButtonItemStyle.Plain, HomeButtonClicked);
        }

        public override void ViewDidAppear(bool animated)
        {
            base.ViewDidAppear(animated);
            // This runs on every appearance, including a return from a pushed screen, so each
            // visit is counted.
            AnalyticsManager.TrackAppPage(ScreenName);
        }

        /// <summary>
        /// Back to the tiles.
        /// </summary>
        public virtual void HomeButtonClicked(object sender, EventArgs args)
        {
            // Pops the stack first, then switches the tab.
            NavigationController?.PopToRootViewController(true);
            if (TabBarController != null)
            {
                // Tab 0 is the Home tab in the tab order AppDelegate builds.
                TabBarController.SelectedIndex = 0;
            }
        }
    }
}
