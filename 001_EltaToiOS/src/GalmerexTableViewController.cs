using System;
using UIKit;

using EltaTo.Interfaces;
using EltaTo.Managers;

namespace EltaTo.iOS
{
    /// <summary>
    /// Base of the app's table screens, with the page view sent to analytics.
    /// </summary>
    public abstract partial class GalmerexTableViewController : UITableViewController, IScreenView
    {
        public GalmerexTableViewController()
        {
        }

        public GalmerexTableViewController(IntPtr handle) : base(handle)
        {
        }

        public abstract string ScreenName { get; }

        public override void ViewDidAppear(bool animated)
        {
            base.ViewDidAppear(animated);
            AnalyticsManager.TrackAppPage(ScreenName);
        }

        /// <summary>
        /// Shows a controller modally inside a navigation bar of its own.
        /// </summary>
        public void PresentModal(UIViewController viewController)
        {
            PresentViewController(new UINavigationController(viewController), true, null);
        }
    }
}
