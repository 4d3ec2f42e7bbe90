using Foundation;
using System.Security;
using UIKit;
using MessageUI;

namespace EltaTo.iOS.Managers
{
	public class FeedbackManager
	{
		/// <summary>
		/// True only when the device has a Mail account set up, so check this before offering the
		/// feedback actions.
		/// </summary>
		public static bool CanEmail => MFMailComposeViewController.CanSendMail;

		public static void RateReview()
		{
		}

		[SecurityCritical]
		public static void ReportProblem()
		{
		}		

		[SecurityCritical]
		public static void MakeSuggestion()
		{
		}

		[SecurityCritical]
		private static void PresentMailController(string title)
		{
		}
	}
}
