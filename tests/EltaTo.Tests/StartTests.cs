using System.Threading.Tasks;
using EltaTo.iOS;
using EltaTo.Managers;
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
		[Fact]
		public async Task LaunchShowsTheHomeScreenWithItsTilesAndTheTabs()
		{
			var app = new AppDelegate();
			UIApplication.SharedApplication.Delegate = app;
			Assert.True(await Task.Run(() => app.FinishedLaunching(UIApplication.SharedApplication, new NSDictionary())));

			Assert.NotNull(ConfigurationManager.Current.Config);
			Assert.Same(app.adminTabs, UIApplication.SharedApplication.KeyWindow.RootViewController);
			var screen = ScreenConsole.WaitForScreen();
			Assert.Contains("Dosages", screen);
			Assert.Contains("All Drugs", screen);
			Assert.IsType<RootViewController>(ScreenConsole.TopController());

			Assert.Null(ScreenConsole.Execute("tab 2"));
			Assert.IsType<DiscountCardViewController>(((UINavigationController)app.adminTabs.SelectedViewController).TopViewController);
			Assert.Null(ScreenConsole.Execute("tab 3"));
			Assert.Same(app.settingsNav, app.adminTabs.SelectedViewController);
			Assert.IsType<SettingsViewController>(app.settingsNav.TopViewController);
		}
	}
}
