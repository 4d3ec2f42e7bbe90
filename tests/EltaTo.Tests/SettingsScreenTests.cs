/*
 * Drives the settings tab through text commands given to ScreenConsole, then checks the described
 * screen, the values on Settings and files in the test's data folder. Each test first runs the
 * base environment setup, then empties the shared cookie storage, then builds a new
 * SettingsViewController in a navigation controller on a new key window. Restart nulls the private
 * static Settings field by reflection and builds the screen again, so a test can read values back
 * through Settings.Current after a new start. Run returns the screen once it has settled.
 * WaitForAlert returns it once an alert is on top.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using EltaTo.DataAccessLayer;
using EltaTo.Interfaces;
using EltaTo.iOS;
using EltaTo.iOS.LockControllers;
using EltaTo.iOS.Managers;
using EltaTo.iOS.Services;
using EltaTo.iOS.Views;
using EltaTo.Managers;
using EltaTo.Models;
using EltaTo.Server;
using Foundation;
using Newtonsoft.Json.Linq;
using UIKit;
using Xunit;

namespace EltaTo.Tests
{
	/// <summary>
	/// The settings tab as the start shows it, played through the stand-in's screen commands.
	/// </summary>
	public class SettingsScreenTests : AppTestEnvironment
	{
		/// <summary>
		/// The controller built by the last Show; Restart replaces it, so table checks always use
		/// the controller now on screen.
		/// </summary>
		SettingsViewController _settings;

		public override async Task InitializeAsync()
		{
			await base.InitializeAsync();
			// Cookies left in the shared storage by an earlier test would otherwise carry into
			// this one.
			foreach (var cookie in NSHttpCookieStorage.SharedStorage.Cookies)
				NSHttpCookieStorage.SharedStorage.DeleteCookie(cookie);
			Show();
		}

		void Show()
		{
			// The content manager is set on the current Settings before the controller is created;
			// after Restart this is the first thing set on the new instance.
			Settings.Current.ContentManager = new ContentManager();
			_settings = new SettingsViewController();
			// The root of a key window is what ScreenConsole's TopController and Describe inspect,
			// and the navigation controller gives pushed screens such as the PIN screen a stack to
			// go on.
			new UIWindow(UIScreen.MainScreen.Bounds) { RootViewController = new UINavigationController(_settings) }.MakeKeyAndVisible();
		}

		/// <summary>
		/// A new start on the stored preferences.
		/// </summary>
		void Restart()
		{
			// Nulling the private static field drops the cached Settings, so the next
			// Settings.Current access meets a fresh instance.
			typeof(Settings).GetField("_settings", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
			Show();
		}

		/// <summary>
		/// ScreenConsole.Execute returns null when a command succeeds and an error text otherwise,
		/// for example "nothing to go back from", so each command is asserted null before the
		/// settled screen is read.
		/// </summary>
		static string Run(params string[] commands)
		{
			foreach (var command in commands)
				Assert.Null(ScreenConsole.Execute(command));
			return ScreenConsole.WaitForScreen();
		}

		/// <summary>
		/// An upload's answer comes when it comes: waits for its alert, at most 5 s.
		/// </summary>
		static string WaitForAlert()
		{
			// 50 rounds of 100 ms give the 5 s bound; if no alert arrives the description is
			// returned anyway and the caller's Contains check fails.
			for (int i = 0; i < 50 && !(ScreenConsole.TopController() is UIAlertController); i++)
				System.Threading.Thread.Sleep(100);
			return ScreenConsole.Describe();
		}

		[Fact]
		public void SettingsListShowsTheRowsBySection()
		{
			var screen = ScreenConsole.Describe();

			Assert.Equal(4, (int)_settings.TableView.NumberOfSections());
			Assert.Contains("row 1. Remove Ads", screen);
			Assert.Contains("Healthcare Professional (off)", screen);
			Assert.Contains("Report a problem " + Settings.Current.VersionSetting.Value, screen);
			Assert.Contains(Settings.Current.VersionSetting.Value + " Version", screen);
			// No user detail has been set, so the user is not logged in and the Log out row is
			// absent.
			Assert.DoesNotContain("Log out", screen);
		}

		[Fact]
		public void RowsShowTheirTitlesAndKeepTheirBordersThroughLayoutPasses()
		{
			var table = _settings.TableView;
			var cells = Enumerable.Range(0, (int)table.NumberOfSections())
				.SelectMany(s => Enumerable.Range(0, (int)table.NumberOfRowsInSection(s)).Select(r => table.CellAt(NSIndexPath.FromRowSection(r, s)))).ToList();
			// The switch cell's single label must already have a nonzero width, so its title is
			// visible.
			Assert.True(cells.OfType<SwitchCell>().First().Subviews.OfType<UILabel>().Single().Frame.Width > 0);

			var link = cells.OfType<LinkCell>().First();
			// A second layout pass must not add subviews again: the count after two passes has to
			// equal the count after one.
			link.LayoutIfNeeded();
			var count = link.ContentView.Subviews.Length;
			link.LayoutIfNeeded();
			Assert.Equal(count, link.ContentView.Subviews.Length);
		}

		[Fact]
		public void TurnedSwitchesStayTurnedAfterARestart()
		{
			// Three switches are turned on and Secure screen is left alone; after the restart,
			// only the untouched one should read off.
			Run("tap Healthcare Professional", "tap Save searches", "tap Notifications");
			Assert.True(Settings.Current.IsProfessional);

			Restart();
			var screen = ScreenConsole.Describe();
			Assert.Contains("Healthcare Professional (on)", screen);
			Assert.Contains("Save searches (on)", screen);
			Assert.Contains("Notifications (on)", screen);
			Assert.Contains("Secure screen (off)", screen);
			Assert.True(Settings.Current.IsSavingSearch);
		}

		[Fact]
		public void PinIsSetByTypingItTwice()
		{
			Run("tap PIN Lock");
			Assert.IsType<LockSetViewController>(ScreenConsole.TopController());

			// The first Set PIN takes the digits and the second confirms them; only a matching
			// second entry leads to the Saved alert.
			Assert.Contains("ALERT: Saved!", Run("type 1234", "tap Set PIN", "type 1234", "tap Set PIN"));
			Assert.Equal("1234", Settings.Current.PinValue);
			Assert.Contains("PIN Lock (on)", Run("alert Ok"));
			Restart();
			Assert.True(Settings.Current.IsPinProtected);
		}

		[Fact]
		public void ShortOrUnconfirmedPinIsRefused()
		{
			// The alert's title is empty, which gives the two spaces before the dash; after OK the
			// set screen stays on top and is ready for input again.
			Assert.Contains("ALERT:  - Must be 4 digit PIN.", Run("tap PIN Lock", "type 12", "tap Set PIN"));
			Run("alert OK");
			Assert.IsType<LockSetViewController>(ScreenConsole.TopController());

			// A confirmation that differs from the first entry (1234 then 4321) is refused, and no
			// PIN is stored.
			Assert.Contains("ALERT:  - Wrong PIN", Run("type 1234", "tap Set PIN", "type 4321", "tap Set PIN"));
			Run("alert OK");
			Assert.IsType<LockSetViewController>(ScreenConsole.TopController());
			Assert.Null(Settings.Current.PinValue);
			Assert.Contains("PIN Lock (off)", Run("tap Cancel"));
		}

		[Fact]
		public void StoredPinIsNotPassedByAWrongPinOrHelp()
		{
			// With a PIN already stored, tapping the row offers Edit and Remove instead of a first
			// setup.
			Settings.Current.PinValue = "1234";

			// Removing asks for the current PIN, so 9999 is refused; Help followed by 5555 is
			// refused too, and the stored PIN is unchanged.
			Assert.Contains("ALERT:  - Wrong PIN", Run("tap PIN Lock", "alert Remove", "type 9999", "tap Enter"));
			Assert.Contains("ALERT:  - Wrong PIN", Run("alert OK", "tap Help", "type 5555", "tap Enter"));
			Assert.Equal("1234", Settings.Current.PinValue);
		}

		[Fact]
		public void BackDuringAFirstSetupThatCannotBeCancelledStartsItOver()
		{
			string saved = null;
			// CanCancel is false and the callback only captures the PIN it receives, so the test
			// sees exactly what the screen hands back.
			_settings.PresentViewController(new LockSetViewController(new LockViewOptions { CanCancel = false, CallbackHandler = (isValid, pin) => saved = pin }), false, null);

			// Cancel after the first entry goes back and starts the setup over, so 1234 is dropped
			// and the 5678 typed twice is what reaches the callback.
			Run("type 1234", "tap Set PIN", "tap Cancel", "type 5678", "tap Set PIN", "type 5678", "tap Set PIN");
			Assert.Equal("5678", saved);
		}

		[Fact]
		public void PinIsEditedAndRemovedThroughTheirDialogs()
		{
			Settings.Current.PinValue = "1234";

			Assert.Contains("ALERT: Edit/Remove PIN", Run("tap PIN Lock"));
			// Edit first checks the current PIN 1234, then takes the new 5678 twice before saving.
			Assert.Contains("ALERT: Saved!", Run("alert Edit", "type 1234", "tap Enter", "type 5678", "tap Save", "type 5678", "tap Save"));
			Assert.Equal("5678", Settings.Current.PinValue);

			// Removing now needs the edited PIN, 5678.
			Assert.Contains("ALERT: Deleted!", Run("alert Ok", "tap PIN Lock", "alert Remove", "type 5678", "tap Enter"));
			Assert.Null(Settings.Current.PinValue);
			Assert.Contains("PIN Lock (off)", Run("alert Ok"));
		}

		[Fact]
		public void PinCheckWithoutBiometricsShowsTheirAlert()
		{
			// A screen given a VerificationPin shows the No Touch ID alert as soon as it is
			// presented when biometrics are not available.
			_settings.PresentViewController(new LockSetViewController(new LockViewOptions { VerificationPin = "1234", CallbackHandler = (isValid, pin) => { } }), false, null);

			Assert.Contains("ALERT: No Touch ID", ScreenConsole.Describe());
		}

		[Fact]
		public void FeedbackGoesThroughTheFeedbackManager()
		{
			// The mail composer's description carries its heading, the configured contact address
			// and the app version.
			var mail = Run("tap Report a problem");
			Assert.Contains("== Report a Problem ==", mail);
			Assert.Contains("To: " + ConfigurationManager.Current.Config.Contact.Email, mail);
			Assert.Contains("Version " + Settings.Current.VersionSetting.Value, mail);
			Run("tap Send");
			Assert.IsType<SettingsViewController>(ScreenConsole.TopController());

			// CanSendMail is a static switch; the finally restores it so later tests can send mail
			// again.
			MessageUI.MFMailComposeViewController.CanSendMail = false;
			try
			{
				Assert.Contains("ALERT: Make a Suggestion - Please set up a Mail account", Run("tap Make a suggestion"));
			}
			finally
			{
				MessageUI.MFMailComposeViewController.CanSendMail = true;
			}

			// Rating opens a URL ending in action=write-review and records HasReviewed.
			Run("alert Ok", "tap Rate this app");
			Assert.Contains(UIApplication.SharedApplication.OpenedUrls, url => url.EndsWith("?action=write-review"));
			Assert.True(Settings.Current.HasReviewed);
		}

		[Fact]
		public async Task ClearHistoryDeletesSavedSearchesAndWebContent()
		{
			// A saved search for user "a" and a file in the content folder are seeded; clearing
			// the history must remove both.
			await UserSearchWordRepository.Current.Save(new UserSearchWord { UserId = "a", Word = "aspirin" });
			var file = Settings.Current.ContentManager.GetLocalFilePath("page.html");
			File.WriteAllText(file, "saved page");

			// The checks come right after Run returns, so both deletions must be done by the time
			// the screen has settled.
			Assert.Contains("ALERT: Clear history", Run("tap Clear history"));
			Assert.Equal(0, await UserSearchWordRepository.Current.CountByUser("a"));
			Assert.False(File.Exists(file));
		}

		[Fact]
		public void LogOutForgetsTheUserAndTheirCookies()
		{
			var content = (ContentManager)Settings.Current.ContentManager;
			content.AddCookie("dc_session", "s1", DateTime.UtcNow.AddDays(1), true);
			// A user detail with DCUSERID_OUT is what makes the Log out row appear, next to the
			// session cookie added above.
			Settings.Current.UserDetail = JObject.Parse("{\"DCUSERID_OUT\": 42}");

			var screen = Run("tap Log out");
			Assert.False(Settings.Current.IsLoggedIn);
			Assert.Null(content.GetCookieValue("dc_session"));
			// After logging out, the session cookie is gone but the app-source cookie is still set
			// for the URL.
			Assert.True(content.IsAppSrcCookieSetForUrl());
			Assert.DoesNotContain("Log out", screen);
		}

		[Fact]
		public async Task EventLogIsUploadedAndAFailureIsShown()
		{
			// The logged line travels with the upload and is written by the server to log.txt in
			// its folder.
			LogManager.Current.Log("opened settings", false);

			Run("tap Submit event log");
			Assert.Contains("ALERT: Event log submitted", WaitForAlert());
			Assert.Contains("opened settings", File.ReadAllText(Path.Combine(DataFolder, "server", "log.txt")));

			// The first server is stopped and the second is started on another folder without
			// being given the old URL, and the second upload is expected to end in the error
			// alert.
			await Server.DisposeAsync();
			Server = await ServerHost.StartAsync(Path.Combine(DataFolder, "server2"));
			Run("alert Ok", "tap Submit event log");
			Assert.Contains("ALERT: Error - Unable to submit the event log.", WaitForAlert());
		}

		[Fact]
		public void ContentManagerKeepsTheAppCookies()
		{
			var content = new ContentManager();
			// A fresh content manager reports no app-version cookie until SetDefaultCookies runs.
			Assert.False(content.IsAppVersionCookieSetForUrl());

			content.SetDefaultCookies();
			content.AddCookie(new NSHttpCookie("session", "s1"));

			Assert.Equal(Constants.APP_SERVER_VERSION, content.GetCookieValue("dc_appversion"));
			Assert.True(content.IsAppVersionCookieSetForUrl());
			// Three cookies in all, one of them the session cookie added above.
			Assert.Equal(3, content.GetCookies().Count);
			Assert.Equal(2, ContentManager.PersistentCookies.Count);
			Assert.Equal(2, ContentManager.RensaRenCookies.Count);
		}
	}
}
