using System;
using System.Threading.Tasks;
using UIKit;

namespace EltaTo.iOS.WebControllers
{
    /// <summary>
    /// Alerts for the web screens; each task ends when one of the alert's buttons is tapped.
    /// </summary>
    public static class BasePage
    {
        /// <summary>
        /// Shows a one-button alert over the topmost screen; onClosed runs when it is closed.
        /// </summary>
        public static Task DisplayAlert(string title, string message, string cancel, Action onClosed)
        {
            var top = UIApplication.SharedApplication.KeyWindow?.RootViewController;
            while (top?.PresentedViewController != null)
            {
                top = top.PresentedViewController;
            }
            return top == null
                ? Task.CompletedTask
                : top.ShowAlertWithActionsAsync(title, message, (cancel, UIAlertActionStyle.Cancel, _ => onClosed?.Invoke()));
        }

        public static Task ShowAlertWithActionsAsync(this UIViewController host, string title, string message, params (string title, UIAlertActionStyle style, Action<UIAlertAction> handler)[] actions)
        {
            var chosen = new TaskCompletionSource<bool>();
            var alert = UIAlertController.Create(title, message, UIAlertControllerStyle.Alert);
            foreach (var (actionTitle, style, handler) in actions)
            {
                alert.AddAction(UIAlertAction.Create(actionTitle, style, action =>
                {
                    handler?.Invoke(action);
                    chosen.TrySetResult(true);
                }));
            }
            host.PresentViewController(alert, true, null);
            return chosen.Task;
        }
    }
}
