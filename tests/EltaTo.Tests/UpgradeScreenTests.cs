/*
 * Drives the upgrade screen against CrossInAppBilling, which completes purchases only after
 * CompletePurchases(true). InitializeAsync and DisposeAsync both call ForgetPurchases, so each
 * test starts and ends with completion off, an empty store history, no PurchaseManager instance
 * and no loaded receipts. InitializeAsync also makes NotificationFactory create a
 * NotificationService, whose reminders PendingReminders reads back. OpenUpgradeScreen puts the
 * screen on a new key window and waits for the third product row. A completed purchase is then
 * followed into the receipt repository, TransactionManager, the ad-free state on Settings, the
 * pending reminder and the server's transactions.json.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using EltaTo.DataAccessLayer;
using EltaTo.Interfaces;
using EltaTo.iOS;
using EltaTo.iOS.Managers;
using EltaTo.iOS.Services;
using EltaTo.Managers;
using Plugin.InAppBilling;
using UIKit;
using UserNotifications;
using Xunit;

namespace EltaTo.Tests
{
	/// <summary>
	/// The upgrade screen against the unpaid billing stand-in: products, a purchase that does not
	/// complete, a restore that finds nothing, and a purchase that a test lets complete.
	/// </summary>
	public class UpgradeScreenTests : AppTestEnvironment
	{
		public override async Task InitializeAsync()
		{
			await base.InitializeAsync();
			ForgetPurchases();
			// Reminders for completed purchases go through this service, so PendingReminders can
			// find them in the notification center.
			NotificationFactory.Create = () => new NotificationService();
		}

		public override async Task DisposeAsync()
		{
			ForgetPurchases();
			await base.DisposeAsync();
		}

		/// <summary>
		/// Forgets the purchases of earlier tests: the store's history and the purchase manager that
		/// read it.
		/// </summary>
		static void ForgetPurchases()
		{
			// Completion is switched off first, then the private history list is cleared, so
			// restore finds nothing left from an earlier test.
			CrossInAppBilling.CompletePurchases(false);
			((IList)CrossInAppBilling.Current.GetType().GetField("_history", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(CrossInAppBilling.Current)).Clear();
			// The current manager is disposed and its static field nulled, so the next test does
			// not reuse it.
			PurchaseManager.Current.Dispose();
			typeof(PurchaseManager).GetField("_purchaseManager", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
			// Null stands for no receipts; UnpaidPurchaseIsNotCompleted treats it as empty.
			TransactionManager.Current.Receipts = null;
		}

		static string OpenUpgradeScreen()
		{
			new UIWindow { RootViewController = new UINavigationController(new UpgradeViewController()) }.MakeKeyAndVisible();
			// Products arrive asynchronously; "row 3." appears once the third product row is
			// listed.
			return WaitFor("row 3.");
		}

		/// <summary>
		/// The screen once it shows the text, or after a few seconds.
		/// </summary>
		static string WaitFor(string text)
		{
			var screen = ScreenConsole.WaitForScreen();
			// At most five more waits; if the text never shows, the last screen is returned and
			// the caller's assertion fails.
			for (int i = 0; i < 5 && !screen.Contains(text); i++)
				screen = ScreenConsole.WaitForScreen();
			return screen;
		}

		static UNNotificationRequest[] PendingReminders()
		{
			UNNotificationRequest[] pending = null;
			// The pending requests are read as soon as the call returns, so the callback must
			// already have run by then.
			UNUserNotificationCenter.Current.GetPendingNotificationRequests(requests => pending = requests);
			return pending;
		}

		[Fact]
		public void UpgradeScreenListsTheProducts()
		{
			var screen = OpenUpgradeScreen();

			Assert.Contains("One Year Subscription Full access for one year. [$19.99]", screen);
			Assert.Contains("Annual Subscription Full access for one year. [$24.99]", screen);
			Assert.Contains("Five Year Subscription Full access for five years. [$89.99]", screen);
			Assert.True(PurchaseManager.AllProductDataFetched);
		}

		[Fact]
		public void UnpaidPurchaseIsNotCompleted()
		{
			OpenUpgradeScreen();

			// Rows are tapped by their price; with completion off the purchase fails.
			Assert.Null(ScreenConsole.Execute("tap $24.99"));

			Assert.Contains("ALERT: Purchase not completed", WaitFor("ALERT"));
			Assert.Equal(PurchaseManager.PurchaseManagerProcessState.PMStateSubscribeToProductFailed, PurchaseManager.PurchaseManagerState);
			Assert.False(Settings.Current.IsAdFree);
			// A null receipt list is counted as empty.
			Assert.Empty(TransactionManager.Current.Receipts ?? new System.Collections.Generic.List<Models.TransactionReceipt>());
		}

		[Fact]
		public void RestoreFindsNoPurchases()
		{
			OpenUpgradeScreen();

			Assert.Null(ScreenConsole.Execute("tap Restore"));

			Assert.Contains("ALERT: Purchase not completed", WaitFor("ALERT"));
			Assert.Equal(PurchaseManager.PurchaseManagerProcessState.PMStateRestorePurchasesFailed, PurchaseManager.PurchaseManagerState);
			Assert.False(Settings.Current.IsAdFree);
		}

		[Fact]
		public async Task CompletedPurchaseIsKeptUploadedAndReminded()
		{
			OpenUpgradeScreen();
			CrossInAppBilling.CompletePurchases(true);

			Assert.Null(ScreenConsole.Execute("tap $19.99"));

			var screen = WaitFor("ALERT");
			Assert.Contains("ALERT: Remove Ads - Thank you! Ads are removed until", screen);
			// The repository count is polled, blocking on each query, until the receipt has been
			// stored.
			Eventually(() => TransactionReceiptRepository.Current.CountByUser(Settings.Current.UserGuid).GetAwaiter().GetResult() == 1);
			var receipt = (await TransactionReceiptRepository.Current.GetByUser(Settings.Current.UserGuid)).Single();
			Assert.Equal("subscription_one_year", receipt.ProductId);
			Eventually(() => TransactionManager.Current.Receipts?.Count == 1);
			Assert.Equal(receipt.TransactionId, TransactionManager.Current.Receipts.Single().TransactionId);
			// Up to 50 rounds of 100 ms, each rereading the receipt by Id, until the server's
			// validation marks it.
			for (int i = 0; i < 50 && !receipt.IsValidated; i++)
			{
				await Task.Delay(100);
				receipt = await TransactionReceiptRepository.Current.GetById(receipt.Id);
			}
			Assert.True(receipt.IsValidated);
			Assert.True(Settings.Current.IsAdFree);
			Assert.Equal("subscription_one_year", Settings.Current.AdFreeProductId);
			// The one-year product puts the expiry one year from today, compared by date only.
			Assert.Equal(DateTime.Now.AddYears(1).Date, Settings.Current.AdFreeExpiration.Date);

			var reminder = PendingReminders().Single(r => r.Identifier.StartsWith("subscription_one_year_"));
			// The reminder is expected to fire two days before the expiry, compared to the second
			// in local time.
			var fires = ((DateTime)((UNCalendarNotificationTrigger)reminder.Trigger).NextTriggerDate()).ToLocalTime();
			Assert.Equal(Settings.Current.AdFreeExpiration.AddDays(-2).ToString("yyyy-MM-dd HH:mm:ss"), fires.ToString("yyyy-MM-dd HH:mm:ss"));
			Assert.Null(ScreenConsole.Execute("alert OK"));
			Assert.Contains("One Year Subscription Full access for one year. [Active]", ScreenConsole.Describe());

			// Removing by receipt removes the reminder with that identifier from the pending list.
			NotificationManager.Current.Service.RemoveLocalNotification(receipt);
			Assert.DoesNotContain(PendingReminders(), r => r.Identifier == reminder.Identifier);
		}

		[Fact]
		public async Task RestoreKeepsAPurchaseMadeElsewhereOnceAndSendsIt()
		{
			OpenUpgradeScreen();
			CrossInAppBilling.CompletePurchases(true);
			// The purchase is made directly on the billing object rather than through the screen,
			// so only a restore can bring it into the app.
			await CrossInAppBilling.Current.PurchaseAsync("subscription_five_years_2021", Plugin.InAppBilling.ItemType.Subscription);

			Assert.Null(ScreenConsole.Execute("tap Restore"));
			Assert.Contains("ALERT: Remove Ads - Thank you!", WaitFor("ALERT"));
			Assert.Null(ScreenConsole.Execute("alert OK"));
			// A second restore must not store the purchase again: one receipt, five years of
			// ad-free, and the server's file names the product.
			Assert.Null(ScreenConsole.Execute("tap Restore"));
			WaitFor("ALERT");

			Assert.Equal(PurchaseManager.PurchaseManagerProcessState.PMStateRestorePurchasesSucceeded, PurchaseManager.PurchaseManagerState);
			Assert.Single(await TransactionReceiptRepository.Current.GetByUser(Settings.Current.UserGuid));
			Assert.True(Settings.Current.IsAdFree);
			Assert.Equal(DateTime.Now.AddYears(5).Date, Settings.Current.AdFreeExpiration.Date);
			var saved = Path.Combine(DataFolder, "server", "transactions.json");
			Eventually(() => File.Exists(saved) && File.ReadAllText(saved).Contains("subscription_five_years_2021"));
		}

		[Fact]
		public async Task TappingTheRunningPlanOffersChoicesInsteadOfBuyingAgain()
		{
			OpenUpgradeScreen();
			CrossInAppBilling.CompletePurchases(true);
			ScreenConsole.Execute("tap $19.99");
			WaitFor("ALERT");
			ScreenConsole.Execute("alert OK");

			// Tapping the running plan offers two choices, the plan alone and the plan with the
			// Discount Card; picking the first keeps it Active and stores no second receipt.
			Assert.Null(ScreenConsole.Execute("tap Active"));

			var screen = WaitFor("[One Year Subscription]");
			Assert.Contains("[One Year Subscription with the Discount Card]", screen);
			Assert.Null(ScreenConsole.Execute("tap One Year Subscription"));
			Assert.Contains("[Active]", ScreenConsole.WaitForScreen());
			Assert.Single(await TransactionReceiptRepository.Current.GetByUser(Settings.Current.UserGuid));
		}
	}
}
