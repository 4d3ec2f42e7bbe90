using System.Threading.Tasks;
using EltaTo.Interfaces;
using UIKit;

namespace EltaTo.iOS.Managers
{
	/// <summary>
	/// Shows the core's dialogs as alerts on the controller the user sees.
	/// </summary>
	public class AlertManager : IAlertManager
	{
		/// <summary>
		/// Completes when the button is tapped.
		/// </summary>
		public Task ShowDialog<T>(T context, string title, string message, string button)
		{
			var closed = new TaskCompletionSource<bool>();
			UIApplication.SharedApplication.InvokeOnMainThread(() =>
			{
				var alert = UIAlertController.Create(title, message, UIAlertControllerStyle.Alert);
				alert.AddAction(UIAlertAction.Create(button, UIAlertActionStyle.Default, a => closed.TrySetResult(true)));
				TopController().PresentViewController(alert, true, null);
			});
			return closed.Task;
		}

		/// <summary>
		/// The window's root, through the selected tab, the top of a navigation stack and any
		/// presented controller.
		/// </summary>
		public static UIViewController TopController()
		{
			var controller = UIApplication.SharedApplication.KeyWindow?.RootViewController;
			while (controller != null)
			{
				var next = controller.PresentedViewController ?? (controller as UITabBarController)?.SelectedViewController ?? (controller as UINavigationController)?.TopViewController;
				if (next == null)
				{
					break;
				}
				controller = next;
			}
			return controller;
		}
	}
}
