// Plain stand-in of Apple's small frameworks (LocalAuthentication, MessageUI, SafariServices, AppTrackingTransparency,
// AddressBookUI, CoreFoundation, ObjCRuntime) for running EltaTo off-device: a device with no biometrics, a mail account
// and no one to answer the tracking prompt.
using System;
using Foundation;
using UIKit;

namespace LocalAuthentication
{
	public enum LAPolicy { DeviceOwnerAuthenticationWithBiometrics = 1, DeviceOwnerAuthentication = 2 }
	public enum LABiometryType { None, TouchId, FaceId }
	public enum LAStatus : long { Success = 0, AuthenticationFailed = -1, UserCancel = -2, UserFallback = -3, SystemCancel = -4, PasscodeNotSet = -5, TouchIDNotAvailable = -6, TouchIDNotEnrolled = -7, TouchIDLockout = -8 }

	public delegate void LAContextReplyHandler(bool success, NSError error);

	/// <summary>The device has no biometrics: nothing can be evaluated.</summary>
	public class LAContext : NSObject
	{
		static NSError NotAvailable => new NSError(new NSString("com.apple.LocalAuthentication"), (nint)(long)LAStatus.TouchIDNotAvailable);

		public LABiometryType BiometryType => LABiometryType.None;

		public bool CanEvaluatePolicy(LAPolicy policy, out NSError error)
		{
			error = NotAvailable;
			return false;
		}

		public void EvaluatePolicy(LAPolicy policy, string localizedReason, LAContextReplyHandler reply) => reply(false, NotAvailable);
		public void Invalidate() { }
	}
}

namespace MessageUI
{
	public enum MFMailComposeResult { Cancelled, Saved, Sent, Failed }

	public class MFComposeResultEventArgs : EventArgs
	{
		public MFComposeResultEventArgs(MFMailComposeViewController controller, MFMailComposeResult result, NSError error) { Controller = controller; Result = result; Error = error; }
		public MFMailComposeViewController Controller { get; }
		public MFMailComposeResult Result { get; }
		public NSError Error { get; }
	}

	/// <summary>The composer shows its recipients, subject and body; Send and Cancel end it through Finished, as on iOS.</summary>
	public class MFMailComposeViewController : UINavigationController
	{
		/// <summary>The device has a mail account unless a test says otherwise.</summary>
		public static bool CanSendMail { get; set; } = true;

		public string[] ToRecipients { get; private set; }
		public string Subject { get; private set; }
		public string MessageBody { get; private set; }
		public event EventHandler<MFComposeResultEventArgs> Finished;

		public void SetToRecipients(string[] recipients) => ToRecipients = recipients;
		public void SetSubject(string subject) => Title = Subject = subject;
		public void SetMessageBody(string body, bool isHtml) => MessageBody = body;

		public override void LoadView()
		{
			base.LoadView();
			View.AddSubviews(new UILabel { Text = "To: " + string.Join(", ", ToRecipients ?? new string[0]) }, new UILabel { Text = "Subject: " + Subject },
				new UILabel { Text = MessageBody }, Button("Send", MFMailComposeResult.Sent), Button("Cancel", MFMailComposeResult.Cancelled));
		}

		UIButton Button(string title, MFMailComposeResult result)
		{
			var button = new UIButton(UIButtonType.System);
			button.SetTitle(title, UIControlState.Normal);
			button.TouchUpInside += (sender, e) => Finished?.Invoke(this, new MFComposeResultEventArgs(this, result, null));
			return button;
		}
	}
}

namespace SafariServices
{
	public class SFSafariViewController : UIViewController
	{
		public SFSafariViewController(NSUrl url) { Url = url; Title = url?.AbsoluteString; }
		public NSUrl Url { get; }
	}
}

namespace AppTrackingTransparency
{
	public enum ATTrackingManagerAuthorizationStatus { NotDetermined, Restricted, Denied, Authorized }

	/// <summary>No one answers the prompt, so tracking stays denied.</summary>
	public static class ATTrackingManager
	{
		public static ATTrackingManagerAuthorizationStatus TrackingAuthorizationStatus => ATTrackingManagerAuthorizationStatus.Denied;
		public static void RequestTrackingAuthorization(Action<ATTrackingManagerAuthorizationStatus> completion) => completion?.Invoke(TrackingAuthorizationStatus);
	}
}

namespace AddressBookUI
{
	public class ABPeoplePickerNavigationController : UINavigationController
	{
	}
}

namespace CoreFoundation
{
	/// <summary>No run loop: work sent to a queue runs at once.</summary>
	public class DispatchQueue : NSObject
	{
		public static DispatchQueue MainQueue { get; } = new DispatchQueue();
		public void DispatchAsync(Action action) => action();
	}
}

namespace ObjCRuntime
{
	public enum Arch { DEVICE, SIMULATOR }

	public static class Runtime
	{
		public static Arch Arch => Arch.SIMULATOR;
	}
}
