/*
 * Checks that the core's managers reach the iOS services: analytics through the Xamarin.Forms
 * dependency service, tracker settings, local notifications, and the file and notification
 * factories. Results are read back from the tracked events, sent hits, tracked errors, pending
 * requests and opened files.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using EltaTo.Analytics;
using EltaTo.Interfaces;
using EltaTo.iOS.Services;
using EltaTo.Managers;
using Google.Analytics;
using UserNotifications;
using Xunit;

namespace EltaTo.Tests
{
	/// <summary>
	/// The app's platform services as the core reaches them through its factories and the
	/// dependency service.
	/// </summary>
	public class PlatformServicesTests : TestEnvironment
	{
		[Fact]
		public async Task AnalyticsReachTheServiceWithTheUserData()
		{
			// Forms.Init runs before AnalyticsService is registered with the dependency service.
			Xamarin.Forms.Forms.Init();
			Xamarin.Forms.DependencyService.Register<IAnalyticsService, AnalyticsService>();
			await WebApi.Configuration.Current();
			Settings.Current.UserDetail = Newtonsoft.Json.Linq.JObject.Parse("{\"DCUSERID_OUT\": 42}");
			Settings.Current.NotificationToken = "token";

			// Tracked before the user data is first sent.
			AnalyticsManager.AnalyticsUserData = null;
			AnalyticsManager.TrackAppPage("Home");
			AnalyticsManager.TrackAppEvent(new AnalyticEvent(AnalyticEvent.Category.Tile, "All Drugs"));
			var events = Microsoft.AppCenter.Analytics.Analytics.TrackedEvents;
			Assert.Contains(events, e => e.Properties != null && e.Properties.TryGetValue("Page", out var page) && page == "Home page viewed by ");
			Assert.Contains(events, e => e.Name == "Tile" && e.Properties["Label"] == "All Drugs");

			// After UpdateAnalyticsData, the next screen hit must carry user 42 in &uid and &cd3
			// and "True" in &cd1. The exception must be tracked with the notification token as its
			// DeviceToken property.
			AnalyticsManager.UpdateAnalyticsData();
			AnalyticsManager.TrackAppEvent(new AnalyticEvent(AnalyticEvent.Category.Tile, "Dosages"));
			AnalyticsManager.TrackAppException(new InvalidOperationException("boom"), true);

			var tracker = (Tracker)Gai.SharedInstance.DefaultTracker;
			tracker.Send(DictionaryBuilder.CreateScreenView().Build());
			var hit = tracker.SentHits.Last();
			Assert.Equal("42", hit["&uid"]);
			Assert.Equal("True", hit["&cd1"]);
			Assert.Equal("42", hit["&cd3"]);
			Assert.Contains(Microsoft.AppCenter.Analytics.Analytics.TrackedEvents, e => e.Name == "Tile" && e.Properties["Label"] == "Dosages");
			var error = Microsoft.AppCenter.Crashes.Crashes.TrackedErrors.Last();
			Assert.Equal("boom", error.Exception.Message);
			Assert.Equal("token", error.Properties["DeviceToken"]);
		}

		[Fact]
		public void AnalyticsSettingChangesReachTheTracker()
		{
			AnalyticsService.Current.Initialize();

			// A user id set after Initialize must reach the next hit's &uid.
			AnalyticsService.Analytics.UserId = "user-7";

			var tracker = (Tracker)Gai.SharedInstance.DefaultTracker;
			tracker.Send(DictionaryBuilder.CreateScreenView().Build());
			Assert.Equal("user-7", tracker.SentHits.Last()["&uid"]);
		}

		[Fact]
		public void RemovingAllNotificationsClearsTheScheduledOnes()
		{
			var service = new NotificationService();
			service.CreateLocalNotification("Renewal", "Due soon", DateTime.Now.AddDays(3), "renewal");

			service.RemoveAllLocalNotifications();

			UNNotificationRequest[] pending = null;
			// pending is read straight after this call, so the callback is expected to have run by
			// then.
			UNUserNotificationCenter.Current.GetPendingNotificationRequests(requests => pending = requests);
			Assert.Empty(pending);
		}

		[Fact]
		public void FactoriesHandOutThePlatformServices()
		{
			// Both factories are replaced with delegates that return the iOS services. The GUID in
			// the file name keeps this file apart from any other, and it is saved, read back and
			// deleted.
			FileFactory.Create = () => FileService.Current;
			NotificationFactory.Create = () => new NotificationService();
			var name = $"eltato-{Guid.NewGuid():N}.txt";

			Assert.True(FileManager.Current.Service.Save("saved", name));
			Assert.Equal("saved", FileManager.Current.Service.Get(name));
			Assert.True(FileManager.Current.Service.Delete(name));
			Assert.IsType<NotificationService>(NotificationManager.Current.Service);
		}
	}
}
