using UIKit;

namespace EltaTo.iOS
{
    /// <summary>
    /// Alerts that several screens show.
    /// </summary>
    public static class Messages
    {
        /// <summary>
        /// Tells the user that no purchase was completed or found to restore.
        /// </summary>
        public static void NoRestore(UIViewController host)
        {
            var alert = UIAlertController.Create("Purchase not completed", "No purchase was completed or found to restore.", UIAlertControllerStyle.Alert);
            alert.AddAction(UIAlertAction.Create("OK", UIAlertActionStyle.Default, null));
            host.InvokeOnMainThread(() => host.PresentViewController(alert, true, null));
        }
    }
}
