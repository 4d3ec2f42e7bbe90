/*
 * Sends the user to the App Store review page, or opens a mail composer for a problem report or
 * suggestion, addressed to the configured contact and carrying the app's version. Rating sets
 * HasReviewed, which the home screen's review prompt checks. Both the mail screen and the
 * no-account alert show on AlertManager's top controller.
 */
using System;
using Foundation;
using System.Security;
using UIKit;
using MessageUI;
using EltaTo.Managers;

namespace EltaTo.iOS.Managers
{
	public class FeedbackManager
	{
		/// <summary>
		/// The App Store page where the app is rated.
		/// </summary>
		const string REVIEW_URL = "itms-apps://itunes.apple.com/app/" + Constants.APPLICATION_ID + "?action=write-review";

		public static bool CanEmail => MFMailComposeViewController.CanSendMail;

		public static void RateReview()
		{
			UIApplication.SharedApplication.OpenUrl(new NSUrl(REVIEW_URL));
			// Set as soon as the store page opens, whether or not a review is written.
			Settings.Current.HasReviewed = true;
		}

		[SecurityCritical]
		public static void ReportProblem()
		{
			PresentMailController("Report a Problem");
		}		

		[SecurityCritical]
		public static void MakeSuggestion()
		{
			PresentMailController("Make a Suggestion");
		}

		/// <summary>
		/// A mail to the configured contact address, with the app's version; without a Mail
		/// account an alert says so.
		/// </summary>
		[SecurityCritical]
		private static void PresentMailController(string title)
		{
			if (!CanEmail)
			{
				var alert = UIAlertController.Create(title, "Please set up a Mail account on this device to send us your feedback.", UIAlertControllerStyle.Alert);
				alert.AddAction(UIAlertAction.Create("Ok", UIAlertActionStyle.Cancel, null));
				AlertManager.TopController().PresentViewController(alert, true, null);
				return;
			}

			var mail = new MFMailComposeViewController();
			mail.SetToRecipients(new[] { ConfigurationManager.Current.Config?.Contact?.Email });
			mail.SetSubject(title);
			// Two blank lines come first for the user's text, then "Version" and the stored
			// version value.
			mail.SetMessageBody(string.Format("{0}{0}Version {1}", Environment.NewLine, Settings.Current.VersionSetting?.Value), false);
			// Closes the composer whatever the user chose: sent, saved or cancelled.
			mail.Finished += (sender, e) => e.Controller.DismissViewController(true, null);
			AlertManager.TopController().PresentViewController(mail, true, null);
		}
	}
}
