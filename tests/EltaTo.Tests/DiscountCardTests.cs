/*
 * Drives the discount card tab and its pharmacy finder through ScreenConsole text commands such as
 * tab, tap, type, search, row and alert. Results are read back from the described screen,
 * Settings, map annotations, opened URLs and tracked analytics events. Each test builds a fresh
 * DiscountCardViewController through Open. The simulated CLLocationManager.DeviceLocation decides
 * which pharmacies come back. Searches finish asynchronously, so the tests poll with Eventually
 * before asserting.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CoreGraphics;
using CoreLocation;
using EltaTo.Interfaces;
using EltaTo.iOS;
using EltaTo.iOS.Services;
using EltaTo.iOS.Views;
using EltaTo.Managers;
using EltaTo.Models;
using UIKit;
using Xunit;

namespace EltaTo.Tests
{
	/// <summary>
	/// The discount card tab with its pharmacy finder, driven through the screen console.
	/// </summary>
	public class DiscountCardTests : AppTestEnvironment
	{
		/// <summary>
		/// Set by Open, so tests can inspect the card's map view and subviews.
		/// </summary>
		DiscountCardViewController _card;

		/// <summary>
		/// The simulated location is cleared before and after each test so that one test's location
		/// cannot carry into the next. With null, Locate me reports the location as unavailable.
		/// </summary>
		public override async Task InitializeAsync()
		{
			await base.InitializeAsync();
			CLLocationManager.DeviceLocation = null;
		}

		public override async Task DisposeAsync()
		{
			CLLocationManager.DeviceLocation = null;
			await base.DisposeAsync();
		}

		/// <summary>
		/// Opens the discount card tab; a notice that the card is hidden is closed first.
		/// </summary>
		string Open()
		{
			// The card sits in the second tab behind a placeholder first tab, so "tab 2" selects
			// it. If the hidden-card notice shows, it is dismissed with "tap OK" and the screen
			// after that is returned.
			_card = new DiscountCardViewController();
			var tabs = new TabBarController { ViewControllers = new UIViewController[] { new UINavigationController(new UIViewController()), new UINavigationController(_card) } };
			new UIWindow(UIScreen.MainScreen.Bounds) { RootViewController = tabs }.MakeKeyAndVisible();
			var screen = Run("tab 2");
			return screen.Contains("The discount card is hidden") ? Run("tap OK") : screen;
		}


		/// <summary>
		/// Polls up to 50 times at 100 ms, about five seconds, and stops as soon as the text
		/// appears. If the text never appears, the assert fails on the last screen read. Otherwise
		/// that screen is returned for further checks.
		/// </summary>
		static string Eventually(string text)
		{
			for (int i = 0; i < 50 && !ScreenConsole.Describe().Contains(text); i++)
				Thread.Sleep(100);
			var screen = ScreenConsole.Describe();
			Assert.Contains(text, screen);
			return screen;
		}

		/// <summary>
		/// Without a location, the list is built around a default centre, and its latitude 41.8781
		/// is stored under LocationKey.
		/// </summary>
		[Fact]
		public void LocateMeWithoutALocationListsAroundTheDefaultCentre()
		{
			Open();

			Assert.Contains("Location unavailable", Run("tap Locate me"));
			Run("tap OK");

			var screen = Eventually("row 1. Wacker Drive Drugs");
			Assert.DoesNotContain("Lincoln Park Pharmacy", screen);
			Assert.Equal(41.8781, Settings.TryGet<Location>(Settings.SettingsKeys.LocationKey).Coordinates.Latitude);
		}

		/// <summary>
		/// Four annotations are expected: the three listed pharmacies plus the PositionAnnotation
		/// for the device, which is added last.
		/// </summary>
		[Fact]
		public void LocateMeListsThePharmaciesNearTheDeviceWithTheirPins()
		{
			CLLocationManager.DeviceLocation = new CLLocation(39.7530, -105.0002);
			Open();

			Run("tap Locate me");

			var screen = Eventually("row 1. Union Station Pharmacy");
			Assert.Contains("0.0 mi", screen);
			Assert.Contains("row 2. Capitol Hill Drugs", screen);
			Assert.Contains("row 3. Highlands Pharmacy", screen);
			Assert.IsType<PositionAnnotation>(_card.MapView.Annotations.Last());
			Assert.Equal(4, _card.MapView.Annotations.Length);
		}

		/// <summary>
		/// The found postcode's location is compared at one decimal place, so 30.27 is checked as
		/// 30.3. Backdating Created by two days makes HasExpired true. The unknown postcode 99999
		/// removes the stored location and records an event labelled "FindFail".
		/// </summary>
		[Fact]
		public void APostcodeIsSearchedAndStoredAndAnUnknownOneFails()
		{
			CLLocationManager.DeviceLocation = new CLLocation(41.8781, -87.6298);
			Open();

			Run("type 78701");
			Run("search");

			Eventually("Congress Avenue Pharmacy");
			var stored = Settings.TryGet<Location>(Settings.SettingsKeys.LocationKey);
			Assert.Equal(30.27, stored.Coordinates.Latitude, 1);
			Assert.False(stored.HasExpired(Settings.SettingsKeys.LocationKey));
			stored.Created = DateTime.UtcNow.AddDays(-2);
			Assert.True(stored.HasExpired(Settings.SettingsKeys.LocationKey));

			Run("type 99999");
			Run("search");

			Assert.False(Settings.Exists(Settings.SettingsKeys.LocationKey));
			Eventually(() => Microsoft.AppCenter.Analytics.Analytics.TrackedEvents.ToList().Any(e => e.Properties != null && e.Properties.TryGetValue("Label", out var label) && label == "FindFail"));
		}

		[Fact]
		public void APharmacyIsShownOnTheCardAndCanBeCalledOrVisited()
		{
			Open();
			Run("tap Locate me");
			Run("tap OK");
			Eventually("row 1. Wacker Drive Drugs");

			Run("row 1");

			// Selecting row 1 must show the full address line with its distance and centre the map
			// on the pharmacy. The name must also appear as a line of its own.
			Eventually("Wacker Drive Drugs 233 S Wacker Dr Suite 110 Chicago, IL 60606 0.3 mi");
			Eventually(() => _card.MapView.CenterCoordinate.Latitude == 41.8789 && _card.MapView.CenterCoordinate.Longitude == -87.6359);
			Assert.Contains(ScreenConsole.Describe().Split('\n'), line => line.Trim() == "Wacker Drive Drugs");

			Assert.Contains("Call Wacker Drive Drugs?", Run("tap (312) 555-0102"));
			Run("alert Call");
			// On a device whose locale writes decimals with a comma.
			var culture = CultureInfo.CurrentCulture;
			// Under de-DE the directions URL must still write the coordinates with a dot. The
			// finally block restores the culture even if the tap throws.
			CultureInfo.CurrentCulture = new CultureInfo("de-DE");
			try { Run("tap Directions"); }
			finally { CultureInfo.CurrentCulture = culture; }
			// The listed phone "(312) 555-0102" becomes a tel URL made only of its digits.
			Assert.Equal(new[] { "tel:3125550102", "http://maps.apple.com/?daddr=41.8789,-87.6359" }, UIApplication.SharedApplication.OpenedUrls.TakeLast(2));
		}

		[Fact]
		public void ATollFreeNumberIsCalledAsListed()
		{
			CLLocationManager.DeviceLocation = new CLLocation(47.6097, -122.3422);
			Open();
			Run("tap Locate me");
			Eventually("row 1. Pike Place Pharmacy");

			Run("tap 1(800) 555-0199");
			Run("alert Call");
			// A leading 1 is kept, so "1(800) 555-0199" dials 18005550199.
			Assert.Equal("tel:18005550199", UIApplication.SharedApplication.OpenedUrls.Last());
		}

		[Fact]
		public void AReusedRowShowsThePhoneAndDirectionsAgain()
		{
			// The cell is first filled with an empty phone and then reused for a row with a phone.
			// Every button must be visible again, so UpdateData must undo the earlier row's
			// hiding.
			var cell = new LocationCell(IntPtr.Zero);
			cell.UpdateData(new PharmacySearchResult { Name = "No Phone Drugs", Address1 = "1 Main St", Phone = "" }, 0);
			cell.UpdateData(new PharmacySearchResult { Name = "Wacker Drive Drugs", Address1 = "233 S Wacker Dr", Phone = "312-555-0102" }, 1);

			Assert.All(cell.Subviews.OfType<UIButton>(), button => Assert.False(button.Hidden));
		}

		[Fact]
		public void TheSearchOverlayShowsOnlyWhileTheFieldHasText()
		{
			// The overlay tag shows only while the field holds text; "type " with nothing after
			// clears it.
			Assert.DoesNotContain("[Search_Overlay]", Open());
			Assert.Contains("[Search_Overlay]", Run("type 80202"));
			Assert.DoesNotContain("[Search_Overlay]", Run("type "));
		}

		[Fact]
		public void TheCardShowsAndHidesAsItsFlagsSay()
		{
			var screen = Open();
			Assert.Contains("[Show Diabetes Card]", screen);
			Assert.DoesNotContain("Rx PCN", screen);

			// Showing the card reveals its Rx PCN details and stores IsDiscountCardHidden as
			// false. Expanding the map stores IsDiscountCardShownKey as true and hides Locate me,
			// and Hide undoes both.
			screen = Run("tap Show Diabetes Card");
			Assert.Contains("Rx PCN", screen);
			Assert.False(Settings.TryGet<bool?>(Settings.SettingsKeys.IsDiscountCardHidden));
			Assert.Contains("[Show Diabetes Card]", Run("tap Hide"));

			Run("tap Expand_Map");
			Assert.True(Settings.TryGet<bool?>(Settings.SettingsKeys.IsDiscountCardShownKey));
			Assert.DoesNotContain("[Locate me]", ScreenConsole.Describe());
			screen = Run("tap Hide");
			Assert.Contains("[Locate me]", screen);
			Assert.False(Settings.TryGet<bool?>(Settings.SettingsKeys.IsDiscountCardShownKey));
		}

		[Fact]
		public void TheHideButtonSitsOnTheCardHeadingAboveTheCard()
		{
			Open();
			var card = _card.View.Subviews.OfType<DiscountCardView>().Single();
			// With a frame of (20, 300, 350, 203), the expand button's centre x is 20 + 350 / 2 =
			// 195 and its y is 333. The button must come after the card in the parent's subviews,
			// so it is drawn above the card.
			card.Frame = new CGRect(20, 300, 350, 203);

			card.LayoutIfNeeded();

			var views = _card.View.Subviews.ToList();
			Assert.True(views.IndexOf(card.ExpandButton) > views.IndexOf(card));
			Assert.Equal(new CGPoint(195, 333), card.ExpandButton.Center);
		}

		[Fact]
		public void AnExpiredLocationIsDroppedAndAFarPlaceListsNone()
		{
			// A stored location two days old is removed as soon as a new controller's view loads.
			// A device at (45, -100) has no pharmacy nearby, so the list shows only a placeholder
			// row.
			Settings.Set(Settings.SettingsKeys.LocationKey, new Location(new CLLocationCoordinate2D(30.2687, -97.7431)) { Created = DateTime.UtcNow.AddDays(-2) });
			Assert.NotNull(new DiscountCardViewController().View);
			Assert.False(Settings.Exists(Settings.SettingsKeys.LocationKey));

			CLLocationManager.DeviceLocation = new CLLocation(45, -100);
			Open();
			Run("tap Locate me");
			Eventually("row 1. No pharmacies within 5 km");
		}
	}
}
