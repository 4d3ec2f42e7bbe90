/*
 * Drives the home screen, a RootViewController in the first of two tabs, through ScreenConsole. It
 * covers tiles, type-ahead search, saved searches, the professional prompt and the review prompt.
 * Launch builds a fresh tab controller and key window each time and returns the first screen. A
 * test can therefore launch again to see what persisted in Settings or Preferences. The static
 * RootViewController.HasCheckedForReview is reset before each test and before any relaunch that
 * must ask again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CoreGraphics;
using EltaTo.DataAccessLayer;
using EltaTo.Interfaces;
using EltaTo.iOS;
using EltaTo.iOS.Services;
using EltaTo.iOS.Views;
using EltaTo.iOS.WebControllers;
using EltaTo.Managers;
using Foundation;
using Google.Analytics;
using UIKit;
using Xamarin.Essentials;
using Xunit;

namespace EltaTo.Tests
{
	/// <summary>
	/// The home screen in its tabs, driven through the screen console as a user would.
	/// </summary>
	public class HomeScreenTests : AppTestEnvironment
	{
		/// <summary>
		/// Kept so a test can check which tab a tile selected.
		/// </summary>
		TabBarController _tabs;

		/// <summary>
		/// Written to the "webapplications" preference to replace the default tiles. Each tile
		/// carries separate consumer and professional ordinals, so Dosages comes first for
		/// consumers and Discount Card first for professionals. Remove Ads has no url.
		/// </summary>
		const string StoredTiles = "[{\"id\":1,\"name\":\"drugs_dosage_az\",\"description\":\"Dosages\",\"url\":\"http://staging.agency.example/dosage\",\"ordinalConsumer\":1,\"ordinalProfessional\":3}," +
			"{\"id\":18,\"name\":\"remove_ads\",\"description\":\"Remove Ads\",\"ordinalConsumer\":2,\"ordinalProfessional\":2}," +
			"{\"id\":20,\"name\":\"drug_discount_card\",\"description\":\"Discount Card\",\"url\":\"/card\",\"ordinalConsumer\":3,\"ordinalProfessional\":1}]";

		public override async Task InitializeAsync()
		{
			await base.InitializeAsync();
			RootViewController.HasCheckedForReview = false;
		}

		string Launch()
		{
			_tabs = new TabBarController { ViewControllers = new UIViewController[] { new UINavigationController(new RootViewController()), new UINavigationController(new UIViewController()) } };
			new UIWindow(UIScreen.MainScreen.Bounds) { RootViewController = _tabs }.MakeKeyAndVisible();
			return ScreenConsole.Describe();
		}

		/// <summary>
		/// Yields the view itself and then all of its descendants, depth first.
		/// </summary>
		static IEnumerable<UIView> Views(UIView view) => view.Subviews.SelectMany(Views).Prepend(view);

		[Fact]
		public void TilesOpenTheirTools()
		{
			Assert.Contains("tile 1. Dosages", Launch());

			// The default All Drugs tile opens a web page at the server base plus "/drugs_A_Z".
			Run("tap All Drugs");
			var web = Assert.IsType<GalmerexWebViewController>(ScreenConsole.TopController());
			Assert.Equal(Server.BaseUrl + "/drugs_A_Z", web.Url);

			Preferences.Set("webapplications", StoredTiles);
			Launch();
			Run("tap Dosages");
			// The stored Dosages URL must be moved under the server base. Discount Card selects
			// tab index 1, and Remove Ads, which has no url, opens the upgrade screen.
			Assert.Equal(Server.BaseUrl + "/dosage", Assert.IsType<GalmerexWebViewController>(ScreenConsole.TopController()).Url);
			Run("back");
			Run("tap Discount Card");
			Assert.Equal(1, (int)_tabs.SelectedIndex);
			Run("tab 1");
			Run("tap Remove Ads");
			Assert.IsType<UpgradeViewController>(ScreenConsole.TopController());
		}

		[Fact]
		public void TypingShowsResultsAfterTheDelayAndARowOpensItsPage()
		{
			Launch();
			// Execute sends the typed text and the screen is read at once, so results must not be
			// there yet. They must appear only after the typing delay and then replace the tiles.
			ScreenConsole.Execute("type metf");
			Assert.DoesNotContain("Metformin", ScreenConsole.Describe());

			Eventually(() => ScreenConsole.Describe().Contains("row 1. Metformin"));
			Assert.DoesNotContain("tile 1.", ScreenConsole.Describe());
			var results = Views(ScreenConsole.TopController().View).OfType<UITableView>().Single(t => !t.Hidden);
			var cell = results.CellAt(NSIndexPath.FromRowSection(0, 0));
			cell.LayoutIfNeeded();
			var labels = cell.Subviews.OfType<UILabel>().ToArray();
			// In the first result cell, the first label must have a height and the second label
			// must start at or below its bottom.
			Assert.True(labels[0].Frame.Height > 0 && labels[1].Frame.Y >= labels[0].Frame.Bottom);

			Run("row 1");
			var web = Assert.IsType<GalmerexWebViewController>(ScreenConsole.TopController());
			Assert.Equal(Server.BaseUrl + "/drugs/metformin.html", web.Url);
			Assert.Equal("Metformin", web.Title);
			// Opening the row sets the page title and sends a hit with category DrugPage and label
			// Metformin.
			Assert.Contains(((Tracker)Gai.SharedInstance.DefaultTracker).SentHits, hit => hit.GetValueOrDefault("&ec") == "DrugPage" && hit.GetValueOrDefault("&el") == "Metformin");
		}

		[Fact]
		public void SavedSearchesShowWhenEditingStartsInsteadOfTheirResult()
		{
			// With IsSavingSearch on, opening a result must save the word, for a count of one.
			// Typing a prefix later lists it once, as a saved search in row 1, and not also as a
			// result.
			Settings.Current.IsSavingSearch = true;
			Launch();
			Run("type ibuprofen");
			Run("search");
			Eventually(() => ScreenConsole.Describe().Contains("row 1. Ibuprofen"));
			Run("row 1");
			Eventually(() => UserSearchWordRepository.Current.CountByUser(Settings.Current.UserGuid ?? "").Result == 1);

			Run("back");
			Run("tap Home");
			var screen = Run("type ibu");
			Eventually(() => ScreenConsole.Describe().Contains("Search the whole site"));
			screen = ScreenConsole.Describe();
			Assert.Contains("row 1. Ibuprofen Saved search", screen);
			Assert.Single(screen.Split('\n'), line => line.Contains("Ibuprofen"));
		}

		[Fact]
		public void AuxiliaryRowSearchesTheWholeSite()
		{
			Launch();
			Run("type metf");
			// Row 2 is the auxiliary whole-site row for the typed term. Tapping it lists results
			// on the same RootViewController instead of opening a page.
			Eventually(() => ScreenConsole.Describe().Contains("row 2. metf Search the whole site"));

			Run("row 2");

			Eventually(() => ScreenConsole.Describe().Contains("row 1. Metformin"));
			Assert.IsType<RootViewController>(ScreenConsole.TopController());
		}

		[Fact]
		public void EmptyTermAndHomeEndTheSearch()
		{
			Launch();
			Run("type amox");
			Eventually(() => ScreenConsole.Describe().Contains("Amoxicillin"));
			// Clearing the term removes the rows and brings the tiles back. Home also empties the
			// field and hides the results and Close search.
			Assert.DoesNotContain("row 1.", Run("type "));
			Assert.Contains("tile 1. Dosages", ScreenConsole.Describe());

			Run("type amox");
			Eventually(() => ScreenConsole.Describe().Contains("Amoxicillin"));
			var screen = Run("tap Home");
			Assert.Contains("search: \"\"", screen);
			Assert.DoesNotContain("Amoxicillin", screen);
			Assert.DoesNotContain("Close search", screen);
		}

		[Fact]
		public async Task AFailedSearchShowsNoResultsAndStopsLoading()
		{
			Launch();
			// The server is disposed before typing, so the search fails. After 500 ms no row and
			// no loading indicator may remain. A new server is then started under server2 and
			// stored in Server.
			await Server.DisposeAsync();
			Run("type metf");
			Thread.Sleep(500);
			var screen = ScreenConsole.WaitForScreen();
			Assert.DoesNotContain("row 1.", screen);
			Assert.DoesNotContain("loading", screen);
			Server = await EltaTo.Server.ServerHost.StartAsync(System.IO.Path.Combine(DataFolder, "server2"));
		}

		[Fact]
		public void TheProfessionalAnswerIsKeptAndReordersTheTiles()
		{
			Preferences.Set("webapplications", StoredTiles);
			var screen = Launch();
			// With the stored tiles and no answer yet, the prompt shows and the consumer order
			// applies.
			Assert.Contains("Are you a healthcare professional?", screen);
			Assert.Contains("tile 1. Dosages", screen);
			var feature = Views(ScreenConsole.TopController().View).OfType<FeatureView>().Single();
			feature.Frame = new CGRect(0, 700, 390, 50);
			feature.LayoutIfNeeded();
			// After layout at y 700, the parent's second-to-last subview must sit at that y. A
			// second layout must not change the number of views.
			Assert.Equal(700, (double)feature.Superview.Subviews[^2].Frame.Y);
			var count = feature.Superview.Subviews.Length + feature.Subviews.Length;
			feature.LayoutIfNeeded();
			Assert.Equal(count, feature.Superview.Subviews.Length + feature.Subviews.Length);

			// Yes stores both flags, reorders the tiles by professional ordinal and keeps the
			// prompt away on relaunch.
			screen = Run("tap Yes");
			Assert.True(Settings.Current.IsProfessional);
			Assert.True(Settings.Current.IsProfessionalSet);
			Assert.Contains("tile 1. Discount Card", screen);
			Assert.DoesNotContain("healthcare professional", screen);
			Assert.DoesNotContain("healthcare professional", Launch());
		}

		[Fact]
		public void TheFourthLaunchAsksForAReview()
		{
			// From a count of 2, one launch raises it to 3 without an alert. The next launch asks.
			Settings.Current.AppOpenedCountForReview = 2;
			Assert.DoesNotContain("ALERT", Launch());
			Assert.Equal(3, Settings.Current.AppOpenedCountForReview);

			RootViewController.HasCheckedForReview = false;
			Assert.Contains("ALERT: Enjoying the app?", Launch());
			// Yes leads to the rating question. Rate sets HasReviewed and opens a URL containing
			// "write-review".
			Assert.Contains("ALERT: Would you rate us", Run("alert Yes"));
			Run("alert Rate");
			Assert.True(Settings.Current.HasReviewed);
			Assert.Contains(UIApplication.SharedApplication.OpenedUrls, url => url.Contains("write-review"));

			Settings.Current.HasReviewed = false;
			Settings.Current.AppOpenedCountForReview = 3;
			RootViewController.HasCheckedForReview = false;
			Launch();
			// Not really leads to the feedback question instead. No, thanks sets IgnoreAppReview
			// and leaves HasReviewed false.
			Assert.Contains("ALERT: Would you tell us", Run("alert Not really"));
			Run("alert No, thanks");
			Assert.True(Settings.Current.IgnoreAppReview);
			Assert.False(Settings.Current.HasReviewed);
		}
	}
}
