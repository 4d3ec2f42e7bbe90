using System;
using CoreLocation;
using Foundation;
using MapKit;
using UIKit;
using EltaTo.iOS.Managers;
using EltaTo.iOS.MapControllers;
using EltaTo.iOS.Views;
using EltaTo.Models;
using EltaTo.ViewModels;
using Location = EltaTo.Models.Location;

namespace EltaTo.iOS
{
    public partial class DiscountCardViewController
    {
        #region Private Variables

        private TabBarController _tabController;
        private bool? _isSearchToBeLaunched;

        /// <summary>
        /// Tells the screen of the user's position and of taps on pins.
        /// </summary>
        private MKMapViewDelegate _mapDelegate => field ??= new MapDelegate(this);

        /// <summary>
        /// When the pharmacies were last loaded.
        /// </summary>
        internal readonly DateModel _date = new DateModel { DateAndTime = DateTime.Now };

        #endregion

        #region Properties

        public MKMapView MapView => _mapView;

        /// <summary>
        /// Height of a pharmacy's row in the list.
        /// </summary>
        public float RowHeight => 100;

        /// <summary>
        /// Covers the screen behind the expanded card; made on first use, together with the card's
        /// place on the screen and the postcode field's return key.
        /// </summary>
        UIView DiscountCardOverlay => field ??= SetupDiscountCard();

        #endregion

        public override void LoadView()
        {
            base.LoadView();

            // The postcode keyboard's bar.
            _numberToolBar = new UIToolbar
            {
                Items = new[]
                {
                    new UIBarButtonItem("Cancel", UIBarButtonItemStyle.Plain, CancelZip),
                    new UIBarButtonItem("Find", UIBarButtonItemStyle.Done, FindZip)
                }
            };
        }

        UIView SetupDiscountCard()
        {
            var overlay = new UIView { BackgroundColor = UIColor.FromRGBA(0, 0, 0, 0.5f), Hidden = true };
            _viewTapGesture = new UITapGestureRecognizer(ViewClicked);
            overlay.AddGestureRecognizer(_viewTapGesture);
            _mapTapRecogniser = new UITapGestureRecognizer(OnMapClicked);
            _mapView.AddGestureRecognizer(_mapTapRecogniser);

            _discountCard.ExpandButton.TouchUpInside += HideButton_TouchUpInside;
            View.AddSubviews(overlay, _discountCard, _discountCard.ExpandButton);

            _searchBar.ShouldReturn = field =>
            {
                FindZip(field, EventArgs.Empty);
                return true;
            };
            return overlay;
        }

        /// <summary>
        /// Searches pharmacies within DIAMETER_KM of the coordinate, or of the default centre when
        /// there is none, and lists them. The postcode is the one the coordinate was found from.
        /// </summary>
        public async void Search(CLLocationCoordinate2D? coord, string postCode = null)
        {
            var centre = coord ?? new CLLocationCoordinate2D(SearchManager.cDefaultLatitude, SearchManager.cDefaultLongitude);

            SearchingLocation = true;
            try
            {
                var response = await SearchManager.Search(centre);
                _date.DateAndTime = DateTime.Now;
                InvokeOnMainThread(() => UpdatePharmacies(response));
            }
            catch (Exception e)
            {
                AnalyticsClient.LogException(new ExceptionReport(e, "Pharmacy search"));
            }
            finally
            {
                SearchingLocation = false;
            }
        }

        /// <summary>
        /// Shows the card, its details and the buttons as the stored flags say: a hidden card
        /// leaves Show card to bring it back; an expanded card shows over the covered screen.
        /// </summary>
        void UpdateMapDetailsView(object detail)
        {
            var isDiscountCardShown = Settings.TryGet<bool?>(Settings.SettingsKeys.IsDiscountCardShownKey) == true;
            var isDiscountCardHidden = Settings.TryGet<bool?>(Settings.SettingsKeys.IsDiscountCardHidden) == true && !isDiscountCardShown;

            DiscountCardOverlay.Hidden = !isDiscountCardShown;
            _discountCard.Hidden = _discountCard.ExpandButton.Hidden = isDiscountCardHidden;
            _showDiscountCardButton.Hidden = !isDiscountCardHidden;
        }

        /// <summary>
        /// Location use has just been allowed: the pharmacies around the device are listed.
        /// </summary>
        void UpdateSearchResultView()
        {
            Search(LocationManager.Location());
        }

        /// <summary>
        /// The device's location is unknown: the map goes to the most recent location, its
        /// pharmacies are listed, and the user is told so.
        /// </summary>
        void ShowMostRecentNoLocationAlert()
        {
            var location = Settings.TryGet<Location>(Settings.SettingsKeys.LocationKey);
            SetCoordinate(location.Coordinates);
            Search(location.Coordinates, location.Name);

            var alert = UIAlertController.Create("Location unavailable", "Your location could not be found, so pharmacies near your most recent location are shown.", UIAlertControllerStyle.Alert);
            alert.AddAction(UIAlertAction.Create("OK", UIAlertActionStyle.Default, null));
            PresentViewController(alert, true, null);
        }

        void CenterMapToPin(MapAnnotation annotation)
        {
            SetCoordinate(annotation.Coordinate);
        }

        /// <summary>
        /// The pharmacy of the row: its pin is centred and it is shown on the card.
        /// </summary>
        public void ShowPharmacy(int index)
        {
            SelectAnnotation(index);
            SetRow(index);
            Settings.Set(Settings.SettingsKeys.IsDiscountCardHidden, false);
            UpdateMapDetailsView(null);
        }

        /// <summary>
        /// A tapped pin of the directory shows its pharmacy on the card.
        /// </summary>
        public void LoadDataAfterMapIsLoaded(ViewLocation location)
        {
            var index = SearchManager.SearchResponse?.response.pharmacies.FindIndex(p => p.Coordinates.Latitude == location.Coordinate.Latitude && p.Coordinates.Longitude == location.Coordinate.Longitude) ?? -1;
            if (index >= 0)
                SetRow(index);
        }

        public void DirectionButton_Tapped(double latitude, double longitude, string name, int index)
        {
            UIApplication.SharedApplication.OpenUrl(new NSUrl(new PharmacySearchResult { Latitude = latitude, Longitude = longitude }.AppleGeoLink));
        }

        /// <summary>
        /// Asks first, then dials the number.
        /// </summary>
        public void CallPhoneNumber(string prompt, string phone)
        {
            var alert = UIAlertController.Create(prompt, phone, UIAlertControllerStyle.Alert);
            alert.AddAction(UIAlertAction.Create("Cancel", UIAlertActionStyle.Cancel, null));
            alert.AddAction(UIAlertAction.Create("Call", UIAlertActionStyle.Default, action => UIApplication.SharedApplication.OpenUrl(new NSUrl("tel:" + phone))));
            PresentViewController(alert, true, null);
        }

        /// <summary>
        /// The card's Hide: an expanded card goes back to the map, else the card is hidden.
        /// </summary>
        void HideButton_TouchUpInside(object sender, EventArgs e)
        {
            if (Settings.TryGet<bool?>(Settings.SettingsKeys.IsDiscountCardShownKey) == true)
            {
                Settings.Set(Settings.SettingsKeys.IsDiscountCardShownKey, false);
                _findLocationButton.Hidden = _expandMapButton.Hidden = _centerMapButton.Hidden = false;
            }
            else
            {
                Settings.Set(Settings.SettingsKeys.IsDiscountCardHidden, true);
            }
            UpdateMapDetailsView(null);
        }
    }
}
