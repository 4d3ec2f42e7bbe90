/*
 * Starts the app through AppDelegate.FinishedLaunching and checks the first screens: the home
 * tiles and tabs, a PIN lock that only the stored PIN opens, and a receipt stored before the
 * launch that is sent after it. Launch sets the delegate on the shared application before calling
 * FinishedLaunching, runs it through Task.Run and asserts that it returns true. Run asserts each
 * command succeeds and returns the settled screen.
 */
using System.IO;
using System.Threading.Tasks;
using EltaTo.DataAccessLayer;
using EltaTo.iOS;
using EltaTo.iOS.LockControllers;
using EltaTo.Managers;
using EltaTo.Models;
using Foundation;
using UIKit;
using Xunit;

namespace EltaTo.Tests
{
	/// <summary>
	/// The app's start as UIApplication.Main runs it.
	/// </summary>
	public class StartTests : TestEnvironment
	{
		static async Task<AppDelegate> Launch()
		{
			var app = new AppDelegate();
			UIApplication.SharedApplication.Delegate = app;
			Assert.True(await Task.Run(() => app.FinishedLaunching(UIApplication.SharedApplication, new NSDictionary())));
			return app;
		}

		static string Run(params string[] commands)
		{
			foreach (var command in commands)
				Assert.Null(ScreenConsole.Execute(command));
			return ScreenConsole.WaitForScreen();
		}

		[Fact]
		public async Task LaunchShowsTheHomeScreenWithItsTilesAndTheTabs()
		{
			var app = await Launch();

			Assert.NotNull(ConfigurationManager.Current.Config);
			// The window's root must be the very admin tab controller the delegate holds.
			Assert.Same(app.adminTabs, UIApplication.SharedApplication.KeyWindow.RootViewController);
			var screen = ScreenConsole.WaitForScreen();
			Assert.Contains("Dosages", screen);
			Assert.Contains("All Drugs", screen);
			Assert.IsType<RootViewController>(ScreenConsole.TopController());

			// "tab 2" shows the discount card screen and "tab 3" selects the delegate's settings
			// navigation controller.
			Assert.Null(ScreenConsole.Execute("tab 2"));
			Assert.IsType<DiscountCardViewController>(((UINavigationController)app.adminTabs.SelectedViewController).TopViewController);
			Assert.Null(ScreenConsole.Execute("tab 3"));
			Assert.Same(app.settingsNav, app.adminTabs.SelectedViewController);
			Assert.IsType<SettingsViewController>(app.settingsNav.TopViewController);
		}

		[Fact]
		public async Task WithAPinTheLaunchIsLeftOnlyByThatPin()
		{
			// A PIN stored before launch puts the lock screen over the start.
			Settings.Current.PinValue = "1234";
			await Launch();

			Assert.Contains("ALERT: No Touch ID", ScreenConsole.WaitForScreen());
			var screen = Run("alert OK");
			// The launch lock offers Back but not Cancel, and the back command finds nothing to
			// pop, so the lock screen stays on top.
			Assert.Contains("[Back]", screen);
			Assert.DoesNotContain("[Cancel]", screen);
			Assert.Equal("nothing to go back from", ScreenConsole.Execute("back"));
			Assert.IsType<LockSetViewController>(ScreenConsole.TopController());
			Assert.Contains("Wrong PIN", Run("type 9999", "tap Enter"));
			// Neither Back nor Help opens the way; 5555 after Help is refused like 9999.
			Assert.Contains("Wrong PIN", Run("alert OK", "tap Back", "tap Help", "type 5555", "tap Enter"));
			Run("alert OK");
			Assert.IsType<LockSetViewController>(ScreenConsole.TopController());

			Run("type 1234", "tap Enter");
			Assert.IsType<RootViewController>(ScreenConsole.TopController());
		}

		[Fact]
		public async Task AReceiptKeptBeforeARestartIsSentAfterIt()
		{
			Settings.Current.UserGuid = "user-1";
			// The receipt is stored under the current user before launch; after launch, Send
			// purchases sends it, and the server writes it to transactions.json.
			await TransactionReceiptRepository.Current.Save(new TransactionReceipt { TransactionId = "t-1", ReceiptId = "r-1", ProductId = "subscription_one_year", UserGuid = Settings.Current.UserGuid });
			await Launch();

			Assert.Contains("1 purchase(s) sent.", Run("tab 3", "tap Send purchases"));
			Assert.Contains("\"t-1\"", File.ReadAllText(Path.Combine(DataFolder, "server", "transactions.json")));
		}
	}
}
