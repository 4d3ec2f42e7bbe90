/*
 * Tests the shared Settings object without screens: section order, values that survive a reset of
 * its static instance, logout, the ad-free check against the test server, the review prompt
 * counter and the JObject path helpers. PlatformContent acts as content manager, app service and
 * alert manager at once. It returns itself for AppService and AlertManager and records "clear" and
 * every dialog message in Calls, so a test can assert which platform requests were made and in
 * what order. Restart nulls the private static field and returns the next Settings.Current.
 * Asynchronous outcomes are waited for with a fixed delay when the expected result is a negative,
 * and with Eventually otherwise.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading.Tasks;
using EltaTo.Analytics;
using EltaTo.Extensions;
using EltaTo.Interfaces;
using EltaTo.Managers;
using Newtonsoft.Json.Linq;
using Xunit;
using static EltaTo.Settings;

namespace EltaTo.Tests
{
	/// <summary>
	/// The settings, the ad-free check, analytics and the service factories.
	/// </summary>
	public class SettingsTests : TestEnvironment
	{
		static Settings Restart()
		{
			typeof(Settings).GetField("_settings", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
			return Settings.Current;
		}

		/// <summary>
		/// Records what the shared code asks of the platform.
		/// </summary>
		class PlatformContent : IContentManager, IAppService, IAlertManager
		{
			/// <summary>
			/// Holds "clear" for each ClearHistory call and the message text of each dialog, in
			/// call order.
			/// </summary>
			public readonly List<string> Calls = new List<string>();
			/// <summary>
			/// Both properties return this object, so calls through either interface land in the
			/// same Calls list.
			/// </summary>
			public IAppService AppService => this;
			public IAlertManager AlertManager => this;
			public void ClearHistory() => Calls.Add("clear");
			public Task ShowDialog<T>(T context, string title, string message, string button) { Calls.Add(message); return Task.CompletedTask; }
			public string GetCookieValue(string key) => null;
			public List<Cookie> GetCookies() => new List<Cookie>();
			public void ClearContent() { }
			public void Logout() { }
			public bool IsAppSrcCookieSetForUrl() => false;
			public bool IsAppVersionCookieSetForUrl() => false;
			public string GetLocalFilePath(string filename) => filename;
		}

		[Fact]
		public void SwitchesAndSectionsSurviveARestart()
		{
			var sections = Settings.Current.ApplicationSettings.Select(s => s.SectionType).ToList();
			// The expected order puts Upgrades first (key 0) and Account second (key 1), then the
			// rest by enum value; OrderBy is stable, so equal keys keep their listed order.
			Assert.Equal(sections.OrderBy(s => s == SettingsSectionType.Upgrades ? 0 : s == SettingsSectionType.Account ? 1 : (int)s), sections);
			Assert.Equal(Settings.Current.VersionSetting.Value, Settings.Current.ApplicationSettings.OfType<TextSetting>().First(s => s.PropertyType == SettingProperty.ReportProblem).Value);

			// OnSelected(true) is the path a switch row takes, so the value set this way must be
			// read back after the restart.
			Settings.Current.ApplicationSettings.First(s => s.PropertyType == SettingProperty.IsSharingStats).OnSelected(true);
			Settings.Current.IsProfessional = true;

			var restarted = Restart();
			Assert.True(restarted.IsSharingStats);
			Assert.True(restarted.IsProfessional);
			Assert.False(restarted.IsSavingSearch);
			// Five web applications are present after the restart.
			Assert.Equal(5, restarted.WebApplications.Count);
		}

		[Fact]
		public void LogoutResetsAndClearsHistory()
		{
			var content = new PlatformContent();
			Settings.Current.ContentManager = content;
			// A user detail carrying DCUSERID_OUT makes IsLoggedIn true before the logout.
			Settings.Current.UserDetail = new JObject { ["DCUSERID_OUT"] = 7 };
			Settings.Current.IsAutoLogin = true;
			Assert.True(Settings.Current.IsLoggedIn);

			Settings.Current.Logout();

			Assert.False(Settings.Current.IsLoggedIn);
			Assert.False(Settings.Current.IsAutoLogin);
			// Logout asks the platform to clear history exactly once and shows no dialog.
			Assert.Equal(new[] { "clear" }, content.Calls);
		}

		[Fact]
		public async Task AdFreeIsGrantedOnlyForARegisteredDevice()
		{
			// The configuration is fetched first, because the ad-free check talks to the server.
			await WebApi.Configuration.Current();
			var content = new PlatformContent();
			Settings.Current.ContentManager = content;

			Settings.Current.CheckAdFree();
			// An unregistered device must stay not ad-free; a negative cannot be polled for, so a
			// fixed 500 ms wait is used.
			await Task.Delay(500);
			Assert.False(Settings.Current.IsAdFree);

			// Registering this device's UUID with a product and an expiry 30 days ahead makes the
			// next check grant ad-free, and no dialog is shown.
			Server.RegisterAdFree(global::Utilities.DcUuid.GetUuid(), DateTime.UtcNow.AddDays(30), Constants.PRODUCT_ID_IOS_AD_FREE_1YEAR);
			Settings.Current.CheckAdFree();
			Eventually(() => Settings.Current.IsAdFree);
			Assert.Equal(Constants.PRODUCT_ID_IOS_AD_FREE_1YEAR, Settings.Current.AdFreeProductId);
			Assert.Empty(content.Calls);
		}

		[Fact]
		public async Task AdFreeCheckRetriesWhileTheServerDoesNotAnswer()
		{
			await WebApi.Configuration.Current();
			// The URL is kept so the restarted server listens where the app is already pointed.
			var url = Server.BaseUrl;
			await Server.DisposeAsync();

			Settings.Current.CheckAdFree();
			// For this second there is no server, so the check only succeeds if it keeps retrying
			// until the server started below answers.
			await Task.Delay(1000);
			Server = await EltaTo.Server.ServerHost.StartAsync(System.IO.Path.Combine(DataFolder, "server"), url);
			Server.RegisterAdFree(global::Utilities.DcUuid.GetUuid(), DateTime.UtcNow.AddDays(30), Constants.PRODUCT_ID_IOS_AD_FREE_1YEAR);

			Eventually(() => Settings.Current.IsAdFree);
		}

		[Fact]
		public async Task ExpiredSubscriptionIsToldOnce()
		{
			await WebApi.Configuration.Current();
			var content = new PlatformContent();
			Settings.Current.ContentManager = content;
			Settings.Current.IsAdFree = true;
			// Ad-free with an expiry of yesterday: the check must turn ad-free off and set
			// HasAdFreeExpired.
			Settings.Current.AdFreeExpiration = DateTime.Now.AddDays(-1);

			Settings.Current.CheckAdFree();
			Eventually(() => !Settings.Current.IsAdFree);
			Assert.True(Settings.Current.HasAdFreeExpired);

			// Two further checks add no message, so the expiry is told once; the one message
			// contains "has expired".
			Settings.Current.CheckAdFree();
			Settings.Current.CheckAdFree();
			Assert.Single(content.Calls);
			Assert.Contains("has expired", content.Calls[0]);
		}

		[Fact]
		public void ReviewPromptComesOnTheFourthOpenAndTheCountWraps()
		{
			// A count of 3 gives no prompt, 4 gives one, and IgnoreAppReview suppresses it again.
			Settings.Current.AppOpenedCountForReview = 3;
			Assert.False(Settings.Current.ShouldShowReviewDialog);
			Settings.Current.AppOpenedCountForReview = 4;
			Assert.True(Settings.Current.ShouldShowReviewDialog);
			Settings.Current.IgnoreAppReview = true;
			Assert.False(Settings.Current.ShouldShowReviewDialog);

			// Setting the count to 6 reads back as 0.
			Settings.Current.AppOpenedCountForReview = 6;
			Assert.Equal(0, Settings.Current.AppOpenedCountForReview);
		}

		[Fact]
		public void SetPropertyFollowsTheMapPath()
		{
			// "/about/info" replaces the nested value with 5, read back as the string "5".
			// "/DCUSERGUID/x" sets the top-level DCUSERGUID to "g". A null value writes nothing.
			// Get<JArray> on a plain value gives null, and SafeGetValue on a missing path gives 0.
			var user = new JObject { ["about"] = new JObject { ["info"] = "old" } };
			user.SetProperty("/about/info", 5);
			user.SetProperty("/DCUSERGUID/x", "g");
			user.SetProperty("/ignored", null);

			Assert.Equal("5", (string)user["about"]["info"]);
			Assert.Equal("g", (string)user["DCUSERGUID"]);
			Assert.Null(user["ignored"]);
			Assert.Equal("5", user.Get<JValue>("/about/info").ToString());
			Assert.Null(user.Get<JArray>("/about/info"));
			Assert.Equal(0, user.SafeGetValue<int>("/about/missing"));
		}
	}
}
