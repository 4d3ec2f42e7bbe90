/*
 * Tests GalmerexWebViewController and WebLabelingController with a WKWebView whose links are
 * followed through ClickLink and which exposes the URLs it loaded, the scripts it evaluated, its
 * user agent and a settable response status. Open builds a three-tab TabBarController whose first
 * tab is a navigation stack titled Tiles, shows it on a key window and pushes the web screen with
 * a URL padded by spaces. Web searches the view tree depth first for the first WKWebView and
 * returns null once the web view has been removed. InitializeAsync resets the static Temp and
 * InBrowser values, which a test may change and which would otherwise carry into the next one.
 */
using System.Linq;
using System.Threading.Tasks;
using EltaTo.Interfaces;
using EltaTo.iOS;
using EltaTo.iOS.Controllers;
using EltaTo.iOS.Services;
using EltaTo.iOS.WebControllers;
using EltaTo.Managers;
using Foundation;
using UIKit;
using WebKit;
using Xunit;
using Nav = EltaTo.Models.Constants;

namespace EltaTo.Tests
{
	/// <summary>
	/// The web screen pushed over the tiles, its navigation rules, script messages, share, print,
	/// memory warnings and failed loads.
	/// </summary>
	public class WebScreenTests : AppTestEnvironment
	{
		/// <summary>
		/// Set by Open, so tests can check the selected tab and the pushed screens.
		/// </summary>
		TabBarController _tabs;
		UINavigationController _home;

		public override async Task InitializeAsync()
		{
			await base.InitializeAsync();
			Nav.Temp = null;
			Nav.InBrowser = false;
		}

		GalmerexWebViewController Open(string path = "/drugs/metformin.html")
		{
			_home = new UINavigationController(new UIViewController { Title = "Tiles" });
			_tabs = new TabBarController { ViewControllers = new UIViewController[] { _home, new UINavigationController(new UIViewController()), new UINavigationController(new UIViewController()) } };
			new UIWindow { RootViewController = _tabs }.MakeKeyAndVisible();
			// The spaces around the URL are trimmed before loading, as the first loaded URL shows.
			var screen = new GalmerexWebViewController { Url = " " + Server.BaseUrl + path + " ", Title = "Metformin" };
			_home.PushViewController(screen, false);
			return screen;
		}

		/// <summary>
		/// Depth-first: the view itself if it is a WKWebView, otherwise the first match among its
		/// subviews' trees, else null.
		/// </summary>
		static WKWebView Web(UIView view) => view as WKWebView ?? view.Subviews.Select(Web).FirstOrDefault(w => w != null);

		string Url(string path) => Server.BaseUrl + path;

		[Fact]
		public void TileOpensItsPageAndBackReturnsToTheTiles()
		{
			var web = Web(Open().View);

			Assert.Equal(new[] { Url("/drugs/metformin.html") }, web.LoadedUrls);
			Assert.Contains("DDConfig.isIOS = true", web.Configuration.UserContentController.UserScripts.Single().Source.ToString());
			// On the first page Back and Forward are disabled, and tapping Back fails with an
			// error text.
			Assert.Contains("[Back] (disabled) [Forward] (disabled) [Share]", ScreenConsole.Describe());
			Assert.Equal("nothing to tap named 'Back'", ScreenConsole.Execute("tap Back"));

			// After one link, Back returns to metformin and Forward to ibuprofen; the back command
			// then pops to the tiles.
			web.ClickLink(new NSUrl(Url("/drugs/ibuprofen.html")));
			Assert.Null(ScreenConsole.Execute("tap Back"));
			Assert.Equal(Url("/drugs/metformin.html"), web.Url.AbsoluteString);
			Assert.Null(ScreenConsole.Execute("tap Forward"));
			Assert.Equal(Url("/drugs/ibuprofen.html"), web.Url.AbsoluteString);

			Assert.Null(ScreenConsole.Execute("back"));
			Assert.Equal("Tiles", ScreenConsole.TopController().Title);
		}

		[Fact]
		public void NeedAdminLinkRebuildsTheAdminTabsAroundTheLoginPage()
		{
			var previous = UIApplication.SharedApplication.Delegate;
			var web = Web(Open().View);
			var settingsNav = new UINavigationController(new UIViewController());
			// A delegate holding this test's tabs and a new settings navigation controller is
			// installed, and the finally puts the earlier one back for other tests.
			UIApplication.SharedApplication.Delegate = new AppDelegate { adminTabs = _tabs, settingsNav = settingsNav };
			Settings.Current.NotificationToken = "device-1";
			try
			{
				// The need_admin link puts the settings controller in the second tab, selects the
				// first, and has the first tab's web view load a URL with the device token and
				// access=true, while the clicked web view loads nothing more.
				web.ClickLink(new NSUrl(Url("/admin?access:=need_admin")));
			}
			finally
			{
				UIApplication.SharedApplication.Delegate = previous;
			}

			Assert.Same(settingsNav, _tabs.ViewControllers[1]);
			Assert.Equal(0, (int)_tabs.SelectedIndex);
			Assert.Contains("device_token=device-1&access=true", Web(_tabs.ViewControllers[0].View).LoadedUrls.Single());
			Assert.Single(web.LoadedUrls);
		}

		[Fact]
		public void InBrowserCancelsEveryNavigationAndPops()
		{
			var web = Web(Open().View);
			// With InBrowser set after the page is open, the next link is cancelled and the web
			// screen is popped.
			Nav.InBrowser = true;

			web.ClickLink(new NSUrl(Url("/drugs/ibuprofen.html")));

			Assert.Single(web.LoadedUrls);
			Assert.Equal("Tiles", ScreenConsole.TopController().Title);
		}

		[Fact]
		public void Http404IsRefusedWithItsAlertWhileOtherErrorsPass()
		{
			var screen = Open();
			var web = Web(screen.View);
			// A 500 response is let through, so the current item moves to /down; a 404 is refused,
			// the current item stays /down and an alert names the code.
			web.ResponseStatus = 500;
			web.ClickLink(new NSUrl(Url("/down")));
			Assert.Equal(Url("/down"), web.BackForwardList.CurrentItem.Url.AbsoluteString);

			web.ResponseStatus = 404;
			web.ClickLink(new NSUrl(Url("/missing")));

			Assert.Equal(Url("/down"), web.BackForwardList.CurrentItem.Url.AbsoluteString);
			Assert.Contains("ALERT: DDI Web News (Http Error: 404)", ScreenConsole.Describe());
		}

		[Fact]
		public void LabelingLinkAimedAtNoFrameOpensANewScreen()
		{
			// Within the labeling screen, a link in the same frame stays on that screen; a link
			// aimed at no frame pushes a second screen that loads only that URL.
			var nav = new UINavigationController(new WebLabelingController(new NSUrl("https://m.pharmsite.example/cons/a")));
			new UIWindow { RootViewController = nav }.MakeKeyAndVisible();
			var web = Web(nav.TopViewController.View);
			web.ClickLink(new NSUrl("https://m.pharmsite.example/cons/b"));

			web.ClickLink(new NSUrl("https://m.pharmsite.example/label/c"), newWindow: true);

			Assert.Equal(2, nav.ViewControllers.Length);
			Assert.Equal(new[] { "https://m.pharmsite.example/label/c" }, Web(nav.TopViewController.View).LoadedUrls);
		}

		[Fact]
		public void ReachingTheRememberedForwardPageCancelsTheScreenPushedEarlier()
		{
			var nav = new UINavigationController(new WebLabelingController(new NSUrl("https://m.pharmsite.example/label/a")));
			new UIWindow { RootViewController = nav }.MakeKeyAndVisible();
			var web = Web(nav.TopViewController.View);
			// Pushing x first; then going to b and back makes b the forward page, and opening b in
			// a new window cancels the screen pushed for x and pushes a third one.
			web.ClickLink(new NSUrl("https://m.pharmsite.example/label/x"), newWindow: true);
			Assert.Equal(2, nav.ViewControllers.Length);
			var pushed = (WebLabelingController)nav.TopViewController;

			web.ClickLink(new NSUrl("https://m.pharmsite.example/label/b"));
			web.GoBack();
			web.ClickLink(new NSUrl("https://m.pharmsite.example/label/b"), newWindow: true);

			Assert.True(pushed.CancelToken.IsCancellationRequested);
			Assert.Equal(3, nav.ViewControllers.Length);
		}

		[Fact]
		public void LinkAimedAtNoFrameOpensNoLabelingScreenOverOtherScreens()
		{
			// A labeling screen's view is loaded but never shown; a no-frame link in the Galmerex
			// screen must push nothing.
			_ = new WebLabelingController(new NSUrl("https://m.pharmsite.example/label/a")).View;
			var web = Web(Open().View);

			web.ClickLink(new NSUrl(Url("/drugs/ibuprofen.html")), newWindow: true);

			Assert.IsType<GalmerexWebViewController>(_home.TopViewController);
		}

		[Fact]
		public void SearchStateOpensThePharmacyPriceSearch()
		{
			// A search state with zip 78701 and distance 5 turns the first load into the pharmacy
			// price search; the finally clears both states because NavigationManager.Instance is
			// shared between tests.
			NavigationManager.Instance.SearchState = new NavigationState { ZipCode = "78701", Distance = "5" };
			NavigationManager.Instance.LastState = new NavigationState();
			try
			{
				var web = Web(Open().View);

				Assert.Equal(Url("/medication/search-for-pharmacy-prices/?searchquery=78701&preference=zip&type=pharmacy&distance=5"), web.LoadedUrls.Single());
			}
			finally
			{
				NavigationManager.Instance.SearchState = null;
				NavigationManager.Instance.LastState = null;
			}
		}

		[Fact]
		public void UserAgentFollowsTheDomain()
		{
			var web = Web(Open().View);
			// The app agent is used on the site's domain; a link to another domain switches the
			// web view and the stored agent back to the default.
			Nav.Current.UserAgent = "app-agent";

			web.ClickLink(new NSUrl("https://www.pharmsite.example/news"));
			Assert.Equal("app-agent", web.CustomUserAgent);

			web.ClickLink(new NSUrl("https://elsewhere.example/"));
			Assert.Equal(Nav.UserAgentDefault, web.CustomUserAgent);
			Assert.Equal(Nav.UserAgentDefault, Nav.Current.UserAgent);
		}

		[Fact]
		public void ScriptMessagesActThroughTheApp()
		{
			var web = Web(Open().View);
			var content = web.Configuration.UserContentController;
			Settings.Current.IsProfessional = true;

			// Each message is checked below: prefs sends preferpro true because IsProfessional is
			// set, saveLocation stores the postcode, track records an analytics event, the UUID
			// message sets a window variable, deeplink loads its URL and print prints the title,
			// and the final check expects the second tab selected after findDoctor and
			// findLocations.
			content.PostMessage("prefs", null, web);
			content.PostMessage("saveLocation", new NSString("78701"), web);
			content.PostMessage("track", new NSDictionary { ["category"] = new NSString("Coupon"), ["action"] = new NSString("Open"), ["label"] = new NSString("c1") }, web);
			content.PostMessage("galmerexCouponKeychainUuid", null, web);
			content.PostMessage("deeplink", new NSString(Url("/rx")), web);
			content.PostMessage("print", null, web);
			Assert.True(content.PostMessage("findDoctor", null, web));
			content.PostMessage("findLocations", null, web);

			Assert.Contains(web.EvaluatedScripts, s => s.StartsWith("window.dd_prefs = {") && s.Contains("\"preferpro\":true"));
			Assert.Equal("78701", Settings.TryGet<string>(Settings.SettingsKeys.PostCodeKey));
			Assert.Contains(Microsoft.AppCenter.Analytics.Analytics.TrackedEvents, e => e.Name == "Coupon" && e.Properties["Label"] == "c1");
			Assert.Contains($"window.galmerexCouponKeychainUuid = \"{Settings.Current.UserGuid}\"", web.EvaluatedScripts);
			Assert.Equal(Url("/rx"), web.LoadedUrls.Last());
			Assert.Equal(new[] { "Metformin\n" }, UIPrintInteractionController.SharedPrintController.PrintedPages);
			Assert.Equal(1, (int)_tabs.SelectedIndex);
		}

		[Fact]
		public void ShareCopiesTheLinkAndPrintPutsTheTitleInEachHeader()
		{
			var screen = Open();
			// Share copies the page URL to the pasteboard and shows an alert; after Close, the
			// activity sheet's item is the title, the description and the URL on separate lines.
			screen.SetPageDescription("Lowers blood sugar");

			Assert.Null(ScreenConsole.Execute("tap Share"));
			Assert.Equal(Url("/drugs/metformin.html"), UIPasteboard.General.String);
			Assert.Null(ScreenConsole.Execute("alert Close"));
			var sheet = (UIActivityViewController)ScreenConsole.TopController();
			Assert.Equal($"Metformin\nLowers blood sugar\n{Url("/drugs/metformin.html")}", sheet.ActivityItems.OfType<ActivityItemProvider>().Single().Item.ToString());
			Assert.Null(ScreenConsole.Execute("back"));

			// The printed page carries the screen's title.
			Assert.Null(ScreenConsole.Execute("tap Printable Version"));
			Assert.Equal(new[] { "Metformin\n" }, UIPrintInteractionController.SharedPrintController.PrintedPages);
		}

		[Fact]
		public void FifthMemoryWarningClearsTheWebView()
		{
			var screen = Open();
			var before = Microsoft.AppCenter.Crashes.Crashes.TrackedErrors.Count;
			// Four warnings leave the web view in place; the fifth removes it. All five are
			// tracked as MemoryWarningException, counted from the number already tracked before
			// the loop.
			for (var i = 0; i < 4; i++)
				screen.DidReceiveMemoryWarning();
			Assert.NotNull(Web(screen.View));

			screen.DidReceiveMemoryWarning();

			Assert.Null(Web(screen.View));
			Assert.Equal(5, Microsoft.AppCenter.Crashes.Crashes.TrackedErrors.Skip(before).Count(e => e.Exception is MemoryWarningException));
		}

		[Fact]
		public void FailedLoadOffersRetryAndLaunchesTheUrl()
		{
			var web = Web(Open().View);
			Assert.DoesNotContain("[Retry]", ScreenConsole.Describe());

			// A failed navigation shows Retry; Open in Safari opens the page URL and leaves no web
			// view on the top screen.
			web.NavigationDelegate.DidFailNavigation(web, new WKNavigation(), new NSError());
			Assert.Contains("[Retry]", ScreenConsole.Describe());

			Assert.Null(ScreenConsole.Execute("tap Open in Safari"));
			Assert.Equal(Url("/drugs/metformin.html"), UIApplication.SharedApplication.OpenedUrls.Last());
			Assert.Null(Web(ScreenConsole.TopController().View));
		}

		[Fact]
		public void LaunchWithoutAFailedUrlShowsItsAlert()
		{
			var screen = Open();

			// Launching externally with no failed URL shows the Problem launching URL alert.
			screen.LaunchFailedExternal();

			Assert.Contains("Problem launching URL", ScreenConsole.Describe());
			Assert.Null(ScreenConsole.Execute("alert Ok"));
		}

		[Fact]
		public void SetUrlKeepsTheUrlUnlessGivenAWebAddress()
		{
			var screen = Open();

			screen.SetUrl("/relative/path");
			screen.SetUrl("mailto:someone@medref.example");
			Assert.Equal(Url("/drugs/metformin.html"), screen.Url);

			screen.SetUrl(" HTTP://Example.ORG/a/../b ");
			Assert.Equal("http://example.org/b", screen.Url);
		}
	}
}
