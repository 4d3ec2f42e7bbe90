using System;
using UIKit;

namespace EltaTo.iOS
{
    /// <summary>
    /// The app's tabs: home, discount card and settings; it also serves as the admin tabs.
    /// </summary>
    public partial class TabBarController : UITabBarController
    {
        public TabBarController()
        {
        }

        public TabBarController(IntPtr handle) : base(handle)
        {
        }
    }
}
