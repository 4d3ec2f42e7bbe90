/*
 * Runs the pharmacy-finder screen: a search field and two buttons over a background, a map with
 * pharmacy pins and a position marker, and a result table pinned under the field. State passes
 * between lifecycle calls through persistent Settings keys: a saved location with an expiry,
 * whether the discount card is shown or hidden, and whether a search should launch when the screen
 * appears. Nullable flags are read and collapsed to false before use. Every location source
 * (device fix, typed post code or fixed default coordinate) moves the map through SetCoordinate,
 * runs Search and saves the coordinate. UpdatePharmacies then replaces all pins and rebuilds the
 * result table, and SelectAnnotation and SetRow take a row index to select a pin or fill the card.
 */
using AddressBookUI;
using CoreGraphics;
using CoreLocation;
using Foundation;
using Google.Analytics;
using MapKit;
using ObjCRuntime;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading.Tasks;
using UIKit;
using Xamarin.Essentials;
using EltaTo.iOS.Managers;
using EltaTo.iOS.Views;
using EltaTo.iOS.WebControllers;
using EltaTo.Managers;
using EltaTo.Models;
using Location = EltaTo.Models.Location;

namespace EltaTo.iOS
{
    /// <summary>
    /// This is the DiscountCardViewController
    /// </summary>
    [Register("DiscountCardViewController")]
    public partial class DiscountCardViewController : GalmerexViewController
    {
        #region Constants

        public const int DIAMETER_KM = 5;

        #endregion

        #region Private Variables

        /// <summary>
        /// Result table created in ViewDidLoad; UpdatePharmacies detaches it and adds it back with
        /// new layout each time results arrive, so code holding it must not assume it stays in the
        /// view.
        /// </summary>
        public UITableView SearchResultView;
        private UITextField _searchBar;
        private UIToolbar _numberToolBar;
        private UIButton _searchOverlayButton;
        private UIButton _findLocationButton;
        private UIButton _showDiscountCardButton;
        private UIButton _expandMapButton;
        private UIButton _centerMapButton;
        private UILabel _findPharmacyDescText;
        private UILabel _findPharmacyText;
        private DiscountCardView _discountCard;
        private DiscountCardWebViewController _webViewController;
        private MKMapView _mapView;
        private UITapGestureRecognizer _mapTapRecogniser;
        private UIImage _expandImage;
        private UIImage _shrinkImage;
        private UIImageView _mapBackgroundView;
        private UITapGestureRecognizer _viewTapGesture;
        /// <summary>
        /// Every pin currently on the map, pharmacy pins first and the position marker last.
        /// RemoveAnnotations clears exactly this list and SelectAnnotation indexes into it. A
        /// result at 0,0 gets no pin, so after such a result the list positions differ from the
        /// result positions.
        /// </summary>
        private List<MapAnnotation> _annotations;
        private PositionAnnotation _positionAnnotation;
        private UIActivityIndicatorView _spinner;
        private NSLayoutConstraint[] _searchTopLayoutConstraints;
        private NSLayoutConstraint[] _searchMiddleLayoutConstraints;
        private NSLayoutConstraint _mapBottomLayoutConstrant;
        /// <summary>
        /// Set true by the RegionChanged handler; once true, SetCoordinate moves only the center
        /// and keeps the current span instead of forcing 0.1 degrees.
        /// </summary>
        private bool _isZoomLevelSet;
        private CLLocationManager _locationManager;
        private bool _isSearchOverlayHidden;

        #endregion

        #region Computed Properties

        /// <summary>
        /// Presents the given web view controller.
        /// </summary>
        /// <value>The current web view controller.</value>
        DiscountCardWebViewController WebViewController
        {
            // Setter only: assigning a controller stores it, gives it a cover-vertical transition
            // and presents it at once. Assigning is how the controller is shown, and there is no
            // getter to read it back.
            set
            {
                _webViewController = value;
                _webViewController.ModalTransitionStyle = UIModalTransitionStyle.CoverVertical;
                PresentViewController(value, true, null);
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="EltaTo.iOS.DiscountCardViewController"/> class.
        /// </summary>
        /// <param name="handle">Handle.</param>
        public DiscountCardViewController(IntPtr handle) : base(handle)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="EltaTo.iOS.DiscountCardViewController"/> class.
        /// </summary>
        public DiscountCardViewController()
        {
        }

        #endregion

        #region Overrides

        public override string ScreenName => "Discount Card";

        /// <summary>
        /// Dids the receive memory warning.
        /// </summary>
        public override void DidReceiveMemoryWarning()
        {
            base.DidReceiveMemoryWarning();
            // Release any cached data, images, etc that aren't in use.
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Views the did load.
        /// </summary>
        public override void ViewDidLoad()
        {
            base.ViewDidLoad();

            // Drops an expired saved location at load, so later reads start from a live location
            // or none.
            var locSettings = Settings.TryGet<Location>(Settings.SettingsKeys.LocationKey);
            if (locSettings != null && locSettings.HasExpired(Settings.SettingsKeys.LocationKey))
            {
                Settings.Remove(Settings.SettingsKeys.LocationKey);
            }

            var isDiscountCardShown = Settings.TryGet<bool?>(Settings.SettingsKeys.IsDiscountCardShownKey);

            // Collapses a missing flag to false so the .Value reads below cannot throw: null
            // becomes false, and true stays true.
            isDiscountCardShown = isDiscountCardShown != null && isDiscountCardShown.Value;
            // The top set is rebuilt only when both constraint arrays exist with at least two and
            // four entries. It becomes its own first two constraints plus middle entry 2 when the
            // card is shown, or entry 3 when it is not.
            if (_searchTopLayoutConstraints != null && _searchTopLayoutConstraints.Length >= 2 && _searchMiddleLayoutConstraints != null && _searchMiddleLayoutConstraints.Length >= 4)
            {
                _searchTopLayoutConstraints = new[] { _searchTopLayoutConstraints[0], _searchTopLayoutConstraints[1], isDiscountCardShown.Value ? _searchMiddleLayoutConstraints[2] : _searchMiddleLayoutConstraints[3] };
            }

            var isDiscountCardHidden = Settings.TryGet<bool?>(Settings.SettingsKeys.IsDiscountCardHidden);

            isDiscountCardHidden = isDiscountCardHidden != null && isDiscountCardHidden.Value;
            
            // Writes the normalized value back so the key exists. The location check at the end of
            // this method overwrites it again.
            Settings.Set(Settings.SettingsKeys.IsDiscountCardHidden, isDiscountCardHidden.Value);                  

            // Perform any additional setup after loading the view, typically from a nib.

            SetupHomeScreen();
            // Runs after SetupHomeScreen, which creates _findLocationButton and _searchBar; the
            // result table below and UpdatePharmacies pin against those controls.
            SetupMapScreen();

            // Created after SetupMapScreen. Until it exists, the map's view callback gives the
            // position marker a plain MapAnnotationView.
            _discountCard = new DiscountCardView();

            _locationManager = new CLLocationManager();

            SearchResultView = new UITableView();
            SearchResultView.Layer.CornerRadius = 5;
            SearchResultView.Layer.BorderWidth = 1;
            SearchResultView.Layer.BorderColor = AppColours.LightGrayColor.CGColor;
            View.AddSubview(SearchResultView);
            SearchResultView.AutoPinEdgeToSuperviewEdge(ALEdge.Left, 0);
            SearchResultView.AutoPinEdgeToSuperviewEdge(ALEdge.Right, 0);

            // While the card is not hidden, the table's bottom edge sits on the Locate me button;
            // otherwise it sits on the safe-area bottom. This uses the flag as read at load,
            // before the location check below rewrites it.
            if (isDiscountCardHidden.Value == false)
            {
                SearchResultView.AutoPinEdge(ALEdge.Bottom, ALEdge.Top, _findLocationButton, 0, ALRelation.Equal);
            }
            else
            {
                SearchResultView.AutoPinEdgeToSuperviewSafeArea(ALEdge.Bottom);
            }
           
            SearchResultView.SeparatorInsetReference = UITableViewSeparatorInsetReference.FromCellEdges;
            SearchResultView.SeparatorInset = UIEdgeInsets.Zero;

            // The hidden flag follows location permission: disabled gives true, enabled gives
            // false. The details view is refreshed in both cases.
            if (!LocationManager.IsLocationEnabled())
            {
                Settings.Set(Settings.SettingsKeys.IsDiscountCardHidden, true);
                UpdateMapDetailsView(null);
            }
            else
            {
                Settings.Set(Settings.SettingsKeys.IsDiscountCardHidden, false);
                UpdateMapDetailsView(null);
            }
        }      

        private void SetupHomeScreen()
        {
            BackgroundLogo.Image = UIImage.FromBundle("splash-logo-large-spaced@3x");
            BackgroundLogo.Alpha = UIUtils.BracketAlpha;

            // A 59-point blank label, shown always as the left view, pushes the typed text to the
            // right of that margin.
            var searchMarginLabel = new UILabel { Frame = new RectangleF(0, 0, 59, 60), Text = "   " };
            
            _searchBar = new UITextField
            {
                BackgroundColor = UIColor.Clear,
                Text = null
            };

            _searchBar.Placeholder = NSBundle.MainBundle.LocalizedString("Search", "Search");
            _searchBar.SizeToFit();
            _searchBar.LeftView = searchMarginLabel;
            _searchBar.LeftViewMode = UITextFieldViewMode.Always;
            _searchBar.Layer.CornerRadius = 5;
            _searchBar.Layer.BorderWidth = 1;
            _searchBar.Layer.BorderColor = AppColours.LightGrayColor.CGColor;
            _searchBar.Font = UIFont.SystemFontOfSize(15f);
            _searchBar.BackgroundColor = UIColor.White;
            _searchBar.EditingChanged += SearchBar_EditingChanged;
            _searchBar.InputAccessoryView = _numberToolBar;

            // Starts fully transparent. UIKit hit testing skips views at alpha 0, so the overlay
            // takes taps only after SearchBar_EditingChanged fades it in.
            _searchOverlayButton = new UIButton(UIButtonType.Custom)
            {
                BackgroundColor = AppColours.GALMEREXPurpleColor,
                Alpha = 0,
                AccessibilityLabel = NSBundle.MainBundle.LocalizedString("Search_Overlay", "Search_Overlay"),
            };

            _searchOverlayButton.TouchUpInside += SearchOverlayButton_TouchUpInside;

            // Both views join View before the pins below, because pinning to safe-area edges needs
            // a superview.
            View.AddSubviews(_searchBar, _searchOverlayButton);
            // The field is pinned 150 points from the top, its edges 5 points inside the safe
            // area, in line with the result list below it.
            _searchBar.AutoPinEdgeToSuperviewSafeArea(ALEdge.Left, 5);
            _searchBar.AutoPinEdgeToSuperviewSafeArea(ALEdge.Right, 5);
            _searchBar.AutoPinEdgeToSuperviewSafeArea(ALEdge.Top, 150);

            _findPharmacyDescText = new UILabel
            {
                Text = NSBundle.MainBundle.LocalizedString("Find a pharmacy close to you that takes the Harbourview Health Diabetes Card. Autofill the pharmacy field with the generated code and save.", "Find a pharmacy close to you that takes the Harbourview Health Diabetes Card. Autofill the pharmacy field with the generated code and save."),
                Font = _fontSystemRegular15,
                TextColor = UIColor.White,
                LineBreakMode = UILineBreakMode.WordWrap,
                Lines = 0,
                BackgroundColor = UIColor.Clear
            };

            BackgroundView.AddSubview(_findPharmacyDescText);
            _findPharmacyDescText.AutoPinEdgeToSuperviewSafeArea(ALEdge.Left, 42);
            _findPharmacyDescText.AutoPinEdgeToSuperviewSafeArea(ALEdge.Right, 42);
            // The description sits 17 points below the field, and the title is then pinned 10
            // points above the description.
            _findPharmacyDescText.AutoPinEdge(ALEdge.Top, ALEdge.Bottom, _searchBar, 17);

            _findPharmacyText = new UILabel
            {
                Text = NSBundle.MainBundle.LocalizedString("Find A Pharmacy", "Find A Pharmacy (title)"),
                Font = _fontSystemBold17,
                AdjustsFontSizeToFitWidth = true,
                TextColor = UIColor.White,
                Lines = 0,
                TextAlignment = UITextAlignment.Center
            };

            BackgroundView.AddSubview(_findPharmacyText);
            _findPharmacyText.AutoPinEdgeToSuperviewSafeArea(ALEdge.Left, 15);
            _findPharmacyText.AutoPinEdgeToSuperviewSafeArea(ALEdge.Right, 15);
            _findPharmacyText.AutoPinEdge(ALEdge.Bottom, ALEdge.Top, _findPharmacyDescText, -10);

            // Locate me and Show Diabetes Card get identical edge pins, so they overlap. The Show
            // button, added later, lies on top whenever both are visible.
            _findLocationButton = UIUtils.StandardButton(NSBundle.MainBundle.LocalizedString("Locate me", "LocateMe"), UIButtonType.RoundedRect);
            _findLocationButton.SetBackgroundImage(new UIImage(), UIControlState.Normal);
            _findLocationButton.SetBackgroundImage(new UIImage(), UIControlState.Highlighted);
            _findLocationButton.SetTitleColor(UIColor.White, UIControlState.Normal);
            _findLocationButton.SetTitleColor(AppColours.LightPurpleColor, UIControlState.Highlighted);
            _findLocationButton.Layer.BorderColor = UIColor.White.CGColor;
            _findLocationButton.Layer.BorderWidth = 1.5f;
            _findLocationButton.Layer.CornerRadius = 5;
            _findLocationButton.Opaque = false;
            _findLocationButton.UserInteractionEnabled = true;
            _findLocationButton.Font = UIFont.BoldSystemFontOfSize(18);
            _findLocationButton.TouchUpInside += FindLocationButton_TouchUpInside;

            BackgroundView.AddSubview(_findLocationButton);
            // GreaterThanOrEqual makes the 45-point side insets a bound rather than an exact
            // inset.
            _findLocationButton.AutoPinEdgeToSuperviewSafeArea(ALEdge.Left, 45, ALRelation.GreaterThanOrEqual);
            _findLocationButton.AutoPinEdgeToSuperviewSafeArea(ALEdge.Right, 45, ALRelation.GreaterThanOrEqual);
            _findLocationButton.AutoPinEdgeToSuperviewSafeArea(ALEdge.Bottom, 30);
            _findLocationButton.AutoPinEdgeToSuperviewSafeArea(ALEdge.Top, 65);

            _showDiscountCardButton = UIUtils.StandardOrangeButton(NSBundle.MainBundle.LocalizedString("Show Diabetes Card", "Show Diabetes Card"), UIButtonType.RoundedRect);

            _showDiscountCardButton.SetBackgroundImage(new UIImage(), UIControlState.Normal);
            _showDiscountCardButton.SetBackgroundImage(new UIImage(), UIControlState.Highlighted);
            _showDiscountCardButton.SetTitleColor(UIColor.White, UIControlState.Normal);
            _showDiscountCardButton.SetTitleColor(AppColours.GalmerexOrangeColor, UIControlState.Highlighted);
            _showDiscountCardButton.Layer.BorderColor = UIColor.White.CGColor;
            _showDiscountCardButton.Layer.BorderWidth = 1.5f;
            _showDiscountCardButton.Layer.CornerRadius = 5;
            _showDiscountCardButton.Opaque = false;
            _showDiscountCardButton.UserInteractionEnabled = true;
            _showDiscountCardButton.Font = UIFont.BoldSystemFontOfSize(18);
            _showDiscountCardButton.TouchUpInside += ExpandDiscountCard_TouchUpInside;

            BackgroundView.AddSubview(_showDiscountCardButton);
            _showDiscountCardButton.AutoPinEdgeToSuperviewSafeArea(ALEdge.Left, 45, ALRelation.GreaterThanOrEqual);
            _showDiscountCardButton.AutoPinEdgeToSuperviewSafeArea(ALEdge.Right, 45, ALRelation.GreaterThanOrEqual);
            _showDiscountCardButton.AutoPinEdgeToSuperviewSafeArea(ALEdge.Bottom, 30);
            _showDiscountCardButton.AutoPinEdgeToSuperviewSafeArea(ALEdge.Top, 65);
          
            // The overlay spans from under the field to the safe-area bottom, so once visible a
            // tap anywhere below the field dismisses the keyboard.
            _searchOverlayButton.AutoPinEdgeToSuperviewSafeArea(ALEdge.Left);
            _searchOverlayButton.AutoPinEdgeToSuperviewSafeArea(ALEdge.Right);
            _searchOverlayButton.AutoPinEdgeToSuperviewSafeArea(ALEdge.Bottom);
            _searchOverlayButton.AutoPinEdge(ALEdge.Top, ALEdge.Bottom, _searchBar);
        }

        private void SetupMapScreen()
        {
            var isDiscountCardShown = Settings.TryGet<bool?>(Settings.SettingsKeys.IsDiscountCardShownKey);          

            isDiscountCardShown = isDiscountCardShown != null && isDiscountCardShown.Value;

            // Template rendering lets the TintColor set on each button color these images.
            _expandImage = new UIImage(new NSData(CrossImage.GetResource("expand").Data))
                .ImageWithRenderingMode(UIImageRenderingMode.AlwaysTemplate);
            
            _shrinkImage = new UIImage(new NSData(CrossImage.GetResource("shrink").Data))
                .ImageWithRenderingMode(UIImageRenderingMode.AlwaysTemplate);

            // Starts with an empty frame; its size and centering come from the pins at the end of
            // this method.
            _spinner = new UIActivityIndicatorView(CGRect.Empty)
            {
                HidesWhenStopped = true,
                BackgroundColor = UIColor.FromRGBA(0.5f, 0.5f, 0.4f, 0.3f),
                Color = UIColor.DarkGray,
            };
            
            _mapView = new MKMapView(CGRect.Empty);
            _mapView.StandardizeMap(this);            
            _mapView.UserInteractionEnabled = true;
            _mapView.ShowsUserLocation = true;
            // Any region change, whether by gesture or by SetRegion, flips _isZoomLevelSet. From
            // then on the zoom in SetCoordinate is frozen.
            _mapView.RegionChanged += (s, a) => _isZoomLevelSet = true;
            // Objects that are not MapAnnotation, such as the user-location dot, get null, so
            // MapKit uses its default view. The position marker shows the discount card's view
            // once _discountCard exists, and every other pin gets a new MapAnnotationView.
            _mapView.GetViewForAnnotation = (mapView, annotation) =>
            {
                var mapAnnotation = annotation as MapAnnotation;
                if (mapAnnotation == null)
                    return null;

                if (mapAnnotation is PositionAnnotation  && _discountCard != null)
                {                   
                    return _discountCard.View;
                }

                return new MapAnnotationView(mapAnnotation);

            };

            // The initial frame taken from the view size is replaced by the safe-area pins below.
            _mapBackgroundView = new UIImageView(new CGRect(0, 0, View.Frame.Width, View.Frame.Height));
            _mapBackgroundView.Image = UIImage.FromBundle("background-portrait");
            _mapBackgroundView.BackgroundColor = AppColours.GALMEREXPurpleColor;
            
            _expandMapButton = new UIButton(UIButtonType.Custom);
            _expandMapButton.BackgroundColor = UIColor.White;
            _expandMapButton.Layer.CornerRadius = 5;

            _expandMapButton.Layer.ShadowColor = AppColours.GALMEREXPurpleColor.CGColor;
            _expandMapButton.Layer.ShadowOffset = new CGSize(0, 0);
            _expandMapButton.Layer.ShadowOpacity = 0.5f;
            _expandMapButton.Layer.ShadowRadius = 5;

            _expandMapButton.SetImage(_expandImage, UIControlState.Normal);
            // Both map buttons start hidden while the card is marked shown.
            _expandMapButton.Hidden = isDiscountCardShown.Value;
            _expandMapButton.AccessibilityLabel = NSBundle.MainBundle.LocalizedString("Expand_Map", "Expand map");
            _expandMapButton.TouchUpInside += ExpandMapButton_TouchUpInside;
            _expandMapButton.TintColor = AppColours.GALMEREXPurpleColor;

            _centerMapButton = new UIButton(UIButtonType.Custom);
            _centerMapButton.BackgroundColor = UIColor.White;
            _centerMapButton.Layer.CornerRadius = 5;
            _centerMapButton.Layer.ShadowColor = AppColours.GALMEREXPurpleColor.CGColor;
            _centerMapButton.Layer.ShadowOffset = new CGSize(0, 0);
            _centerMapButton.Layer.ShadowOpacity = 0.5f;
            _centerMapButton.Layer.ShadowRadius = 5;
            _centerMapButton.SetImage(new UIImage(NSBundle.MainBundle.PathForResource("icon-location", "png")), UIControlState.Normal);
            _centerMapButton.AccessibilityLabel = NSBundle.MainBundle.LocalizedString("Locate_You", "Locate you");
            _centerMapButton.TouchUpInside += CenterMapButton_TouchUpInside;
            _centerMapButton.Hidden = isDiscountCardShown.Value;
            _centerMapButton.TintColor = AppColours.GALMEREXPurpleColor;

            // The background image goes into ContainerView under the map. The buttons and spinner
            // go into View and are brought to the front there.
            ContainerView.AddSubview(_mapBackgroundView);

            ContainerView.AddSubview(_mapView);

            ContainerView.BringSubviewToFront(_mapView);

            View.AddSubview(_expandMapButton);
            View.AddSubview(_centerMapButton);
            View.BringSubviewToFront(_centerMapButton);

            View.AddSubview(_spinner);
            View.BringSubviewToFront(_spinner);

            _mapView.AutoPinEdgeToSuperviewSafeArea(ALEdge.Left);
            _mapView.AutoPinEdgeToSuperviewSafeArea(ALEdge.Right);
            _mapView.AutoPinEdgeToSuperviewSafeArea(ALEdge.Top, 0);
            _mapView.AutoPinEdgeToSuperviewSafeArea(ALEdge.Bottom, 0);

            _mapBackgroundView.AutoPinEdgeToSuperviewSafeArea(ALEdge.Left);
            _mapBackgroundView.AutoPinEdgeToSuperviewSafeArea(ALEdge.Right);
            _mapBackgroundView.AutoPinEdgeToSuperviewSafeArea(ALEdge.Top, 0);
            _mapBackgroundView.AutoPinEdgeToSuperviewSafeArea(ALEdge.Bottom, 0);

            _expandMapButton.AutoPinEdgeToSuperviewSafeArea(ALEdge.Left, 0);
            _expandMapButton.AutoPinEdgeToSuperviewSafeArea(ALEdge.Top, 15);
            _expandMapButton.AutoSetDimensionsToSize(new CGSize(30, 30));

            _centerMapButton.AutoPinEdgeToSuperviewSafeArea(ALEdge.Right, 13);
            _centerMapButton.AutoPinEdgeToSuperviewSafeArea(ALEdge.Bottom, 20);
            _centerMapButton.AutoSetDimensionsToSize(new CGSize(30, 30));

            _spinner.AutoSetDimensionsToSize(new CGSize(40, 40));
            _spinner.AutoCenterInSuperview();

            // The background image stays visible only for the Standard map type; any other type
            // hides it.
            _mapBackgroundView.Hidden = _mapView.MapType != MKMapType.Standard;

            // Stops and hides the spinner, so the screen opens without it.
            SearchingLocation = false;
        }

        /// <summary>
        /// Dismisses the keyboard, then the first matching case wins. A live saved location is
        /// searched again. With location off, the spinner is hidden and Search runs with no
        /// coordinate. Otherwise the device location is used through CenterLocation.
        /// </summary>
        private void CancelZip(object sender, EventArgs args)
        {
            _searchBar.ResignFirstResponder();

            var locSettings = Settings.TryGet<Location>(Settings.SettingsKeys.LocationKey);

            if (locSettings != null && !locSettings.HasExpired(Settings.SettingsKeys.LocationKey))
            {
                Search(locSettings.Coordinates);

                AnalyticsClient.LogEvent(AnalyticsEvent.Forms, AnalyticsEvent.Actions.Back);

                return;
            }

            if (!LocationManager.IsLocationEnabled())
            {
                UpdateMapDetailsView(null);

                AnalyticsClient.LogEvent(AnalyticsEvent.Forms, AnalyticsEvent.Actions.Back);

                try
                {
                    // Hiding the spinner is wrapped so that a failure is logged and Search still
                    // runs.
                    SearchingLocation = false; // clean up
                }
                catch (Exception e)
                {
                    AnalyticsClient.LogException(new ExceptionReport(e));
                }

                // Search is given an explicit null coordinate on this path.
                Search(coord: null);
            }
            else
            {
                CenterLocation();

                AnalyticsClient.LogEvent(AnalyticsEvent.Forms, AnalyticsEvent.Actions.Back);
            }
        }

        /// <summary>
        /// async void: the awaited lookup resumes here, and exceptions from it or from the save and
        /// search after it stay inside the try below.
        /// </summary>
        private async void FindZip(object sender, EventArgs args)
        {
            _searchBar.ResignFirstResponder();
            // The saved location is cleared before anything else, even when location is off and
            // the method returns early, so a post code that finds nothing leaves no location
            // saved.
            Settings.Remove(Settings.SettingsKeys.LocationKey);

            var locFound = false;

            if (!LocationManager.IsLocationEnabled())
            {
                UpdateMapDetailsView(null);

                AnalyticsClient.LogEvent(AnalyticsEvent.Forms, AnalyticsEvent.Actions.Back);

                return;
            }

            SearchingLocation = true;

            var postCode = _searchBar.Text;

            try
            {
                var locationFinder = new LocationManager(_mapView.CenterCoordinate, null);
                var result = await locationFinder.SearchLocation(postCode);

                // A null result counts as not found: nothing is saved, the map stays where it is,
                // and FindFail is logged.
                if (result != null)
                {
                    // locFound turns true before the save and the search. A throw in those later
                    // steps is therefore logged as an exception but still reported as FindSuccess.
                    locFound = true;
                    Settings.Set(Settings.SettingsKeys.LocationKey, new Location(result));
                    SetCoordinate(result);
                    Search(result, postCode);
                }
            }
            catch (Exception e)
            {
                AnalyticsClient.LogException(new ExceptionReport(e, "Find Post Code - At PIN Code Click"));
                SearchingLocation = false;
            }
            finally
            {
                // Runs on success, on not-found and on exception, so the spinner is always stopped
                // before the analytics event.
                SearchingLocation = false;
            }

            // Logged after the finally, whether the lookup succeeded, found nothing or threw.
            AnalyticsClient.LogEvent(AnalyticsEvent.Forms, AnalyticsEvent.Actions.Changed, locFound ? "FindSuccess" : "FindFail");
        }       
        
        /// <summary>
        /// A tap acts only when the card is marked shown and the map center is off zero on both
        /// axes; it then hides the overlay and detaches the result list.
        /// </summary>
        void OnMapClicked(UIKit.UIGestureRecognizer recognizer)
        {
            var isDiscountCardShown = Settings.TryGet<bool?>(Settings.SettingsKeys.IsDiscountCardShownKey);

            isDiscountCardShown = isDiscountCardShown != null && isDiscountCardShown.Value;

            if (isDiscountCardShown.Value == true && _mapView.CenterCoordinate.Longitude != 0 && _mapView.CenterCoordinate.Latitude != 0)
            {
                DiscountCardOverlay.Hidden = true;

                try
                {
                    SearchResultView.RemoveFromSuperview();
                }
                catch (Exception ex)
                {
                    AnalyticsClient.LogException(new ExceptionReport(ex));
                }
            }


            // A center exactly at 0,0 sets both recognizers to 0 required taps; any other center
            // sets them to 1. Both recognizers must already be assigned, since they are used
            // without a null check.
            if (_mapView.CenterCoordinate.Longitude == 0 && _mapView.CenterCoordinate.Latitude == 0)
            {
                _mapTapRecogniser.NumberOfTapsRequired = 0;
                _viewTapGesture.NumberOfTapsRequired = 0;
            }
            else
            {
                _mapTapRecogniser.NumberOfTapsRequired = 1;
                _viewTapGesture.NumberOfTapsRequired = 1;
            }
        }

        void ViewClicked(UIKit.UIGestureRecognizer recognizer)
        {
            // Any tap on the view hides the overlay, without the map tap's conditions.
            DiscountCardOverlay.Hidden = true;
        }

        private void SearchOverlayButton_TouchUpInside(object sender, EventArgs e)
        {
            _searchBar.ResignFirstResponder();
        }

        private void SearchBar_EditingChanged(object sender, EventArgs e)
        {
            if (_searchBar.Text.Length > 0)
            {
                // The overlay fades in while there is text and out when the field is cleared.
                UIView.Animate(.3, () =>
                {
                    _searchOverlayButton.Alpha = 1;
                });
            }
            else
            {
                // Clearing the field while location is off and a live saved location exists
                // detaches the result list. With location on, the list stays.
                if (!LocationManager.IsLocationEnabled())
                {
                    var locSettings = Settings.TryGet<Location>(Settings.SettingsKeys.LocationKey);

                    if (locSettings != null && !locSettings.HasExpired(Settings.SettingsKeys.LocationKey))
                    {
                        SearchResultView.RemoveFromSuperview();
                    }                  
                }

                UIView.Animate(.3, () =>
                {
                    _searchOverlayButton.Alpha = 0;
                });
            }
        }

        private void ExpandDiscountCard_TouchUpInside(object sender, EventArgs e)
        {
            // Unhides the card by writing the flag, logs the event, then refreshes the details
            // view with no argument, as every caller here does.
            Settings.Set(Settings.SettingsKeys.IsDiscountCardHidden, false);
            AnalyticsClient.LogEvent(AnalyticsEvent.Forms, AnalyticsEvent.Actions.UnHidden);

            UpdateMapDetailsView(null);          
        }

        #endregion

        #region UI Control Event Handlers

        void CenterMapButton_TouchUpInside(object sender, EventArgs e)
        {
            CenterLocation();
        }

        void ExpandMapButton_TouchUpInside(object sender, EventArgs e)
        {
            // Marks the card shown before the refresh. ViewWillAppear later resets this flag and
            // brings back Locate me and the map buttons; the Show button is hidden here with no
            // matching unhide in this class.
            Settings.Set(Settings.SettingsKeys.IsDiscountCardShownKey, true);

            UpdateMapDetailsView(null);

            _findLocationButton.Hidden = true;
            _showDiscountCardButton.Hidden = true;

            AnalyticsClient.LogEvent(AnalyticsEvent.DiscountCard, AnalyticsEvent.Actions.DiscountCardViewTapped);
            AnalyticsClient.LogEvent(AnalyticsEvent.Categories.Actions.DiscountCardViewTapped);
        }

        void FindLocationButton_TouchUpInside(object sender, EventArgs e)
        {
            var isDiscountCardShown = Settings.TryGet<bool?>(Settings.SettingsKeys.IsDiscountCardShownKey);

            // Saves the default coordinate first. CenterLocation below replaces it with the device
            // coordinate when a fix exists, and otherwise saves the default again.
            var coord = new CLLocationCoordinate2D(SearchManager.cDefaultLatitude, SearchManager.cDefaultLongitude);
            Settings.Set(Settings.SettingsKeys.LocationKey, new Location(coord));

            isDiscountCardShown = isDiscountCardShown != null && isDiscountCardShown.Value;

            // The map buttons are visible only while the card is marked shown.
            if (isDiscountCardShown.Value == false)
            {
                _expandMapButton.Hidden = true;
                _centerMapButton.Hidden = true;
            }
            else
            {
                _expandMapButton.Hidden = false;
                _centerMapButton.Hidden = false;
            }

            CenterLocation();
        }

        #endregion

        #region Custom Properties

        /// <summary>
        /// Setter only: true shows and starts the spinner, false stops and hides it.
        /// </summary>
        private bool SearchingLocation
        {
            set
            {
                _spinner.Hidden = !value;
                if (value)
                    _spinner.StartAnimating();
                else
                    _spinner.StopAnimating();
            }
        }

        #endregion

        #region Customer Methods

        /// <summary>
        /// Centers the location.
        /// </summary>
        public void CenterLocation()
        {
            // A null fix takes the fallback branch. A live saved location triggers the alert
            // first, then the default coordinate overwrites it and the details view is refreshed.
            // That branch neither moves the map nor runs Search.
            var coord = LocationManager.Location();

            // nil value means that location services are restricted for
            // this app, or globally disabled.
            if (coord == null)
            {
                var locSettings = Settings.TryGet<Location>(Settings.SettingsKeys.LocationKey);

                if (locSettings != null && !locSettings.HasExpired(Settings.SettingsKeys.LocationKey))
                {
                    ShowMostRecentNoLocationAlert();
                }

                coord = new CLLocationCoordinate2D(SearchManager.cDefaultLatitude, SearchManager.cDefaultLongitude);

                Settings.Set(Settings.SettingsKeys.LocationKey, new Location(coord));

                UpdateMapDetailsView(null);

                AnalyticsClient.LogEvent(AnalyticsEvent.Forms, AnalyticsEvent.Actions.Changed, "ViewLocationOff");
            }
            else
            {
                // With a fix, the map moves and Search runs, and only then is the device
                // coordinate saved.
                SetCoordinate(coord);
                Search(coord);

                AnalyticsClient.LogEvent(AnalyticsEvent.Forms, AnalyticsEvent.Actions.Changed, "ViewLocationOn");

                Settings.Set(Settings.SettingsKeys.LocationKey, new Location(coord));
            }
        }

        /// <summary>
        /// Searches the location.
        /// </summary>
        /// <param name="coord">Coord.</param>
        public void SearchLocation(CLLocationCoordinate2D coord)
        {
            // Same move, search and save as the located branch of CenterLocation, but for whatever
            // coordinate the caller passes and without the analytics event.
            SetCoordinate(coord);
            Search(coord);
            Settings.Set(Settings.SettingsKeys.LocationKey, new Location(coord));
        }

        void SetCoordinate(CLLocationCoordinate2D coord)
        {
            SearchingLocation = false; // clean up

            // The region is a struct copy, so editing it changes nothing until SetRegion. Only a
            // map that has never fired RegionChanged gets the 0.1-degree span: a first center on
            // 10,20 shows 0.1 degrees of latitude and of longitude in total.
            var region = _mapView.Region;
            region.Center = coord;
            if (!_isZoomLevelSet)
            {
                region.Span.LongitudeDelta = 0.1;
                region.Span.LatitudeDelta = 0.1;
            }
            _mapView.SetRegion(region, true);
        }

        /// <summary>
        /// Views the will appear.
        /// </summary>
        /// <param name="animated">If set to <c>true</c> animated.</param>
        public override void ViewWillAppear(bool animated)
        {
            // The tab controller and the map delegate are picked up again each time the view
            // appears.
            _tabController = (TabBarController)TabBarController;

            _mapView.Delegate = _mapDelegate;

            /* --- Fist time we hit map view where we don't want to launch the search.
                 Only hit this view when we hit the search button from discount card view via locate me.
            */
            _isSearchToBeLaunched = Settings.TryGet<bool?>(Settings.SettingsKeys.IsSearchToBeLaunchedKey);

            // Unset flag with location on: a device fix sets the flag true both in settings and
            // here, and with no fix CenterLocation saves the default instead. A stored false is
            // simply read again.
            if (_isSearchToBeLaunched == null && LocationManager.IsLocationEnabled())
            {
                if (LocationManager.Location() != null)
                {
                    Settings.Set(Settings.SettingsKeys.IsSearchToBeLaunchedKey, true);
                    _isSearchToBeLaunched = true;
                }
                else
                {                  
                    CenterLocation();
                }
            }
            else if (_isSearchToBeLaunched == false && LocationManager.IsLocationEnabled())
            {
                _isSearchToBeLaunched = Settings.TryGet<bool?>(Settings.SettingsKeys.IsSearchToBeLaunchedKey);
            }           

            // From here on, a null flag counts as false.
            _isSearchToBeLaunched = _isSearchToBeLaunched != null && _isSearchToBeLaunched.Value;

            //It will loop for ever; when location service not available and location flag is true
            //When changes from Not to be location and back to be location service                     
            if (!LocationManager.IsLocationEnabled())
            {
                // With location off, the default coordinate formatted as "lat,long" is saved as
                // the location and the launch search is forced on.
                var strLocation = string.Format("{0},{1}", SearchManager.cDefaultLatitude.ToString(), SearchManager.cDefaultLongitude.ToString());
                var item = new Location(strLocation);
                Settings.Set(Settings.SettingsKeys.IsSearchToBeLaunchedKey, true);
                _isSearchToBeLaunched = true;
                Settings.Set(Settings.SettingsKeys.LocationKey, item);
            }
            else if (LocationManager.IsLocationEnabled() && LocationManager.Location() != null) //When Changes from No permission then grant to be permission.                 
            {
                // With location on and a fix, the launch flag is stored true and any live saved
                // location is removed before the result view is updated.
                Settings.Set(Settings.SettingsKeys.IsSearchToBeLaunchedKey, true);
                var locSettings = Settings.TryGet<Location>(Settings.SettingsKeys.LocationKey);

                if (locSettings != null && !locSettings.HasExpired(Settings.SettingsKeys.LocationKey))
                {
                    Settings.Remove(Settings.SettingsKeys.LocationKey);
                }

                UpdateSearchResultView();
            }

            // The launch search needs a live saved location and an empty stored post code. Failing
            // either, nothing is searched and the stored flag is left as it is.
            if (_isSearchToBeLaunched == true)
            {
                var spCodeFromController = Settings.TryGet<string>(Settings.SettingsKeys.PostCodeKey);

                var locSettingsa = Settings.TryGet<Location>(Settings.SettingsKeys.LocationKey);
                 
                if (locSettingsa != null && !locSettingsa.HasExpired(Settings.SettingsKeys.LocationKey) && string.IsNullOrEmpty(spCodeFromController))
                {
                    Search(locSettingsa.Coordinates, locSettingsa.Name);

                    //Resetting the flag not to search when user come back to map view.
                    Settings.Set(Settings.SettingsKeys.IsSearchToBeLaunchedKey, false);
                }
            }

            var isDiscountCardShown = Settings.TryGet<bool?>(Settings.SettingsKeys.IsDiscountCardShownKey);

            isDiscountCardShown = isDiscountCardShown != null && isDiscountCardShown.Value;


            // A card left shown is closed on return: the flag goes false, Locate me and the map
            // buttons reappear, and the card is reset before the refresh.
            if (isDiscountCardShown.Value == true)
            {
                Settings.Set(Settings.SettingsKeys.IsDiscountCardShownKey, false);
                _expandMapButton.Hidden = false;
                _centerMapButton.Hidden = false;
                _findLocationButton.Hidden = false;
                _discountCard.Reset();
                UpdateMapDetailsView(null);
            }

            // base.ViewWillAppear runs last, after every settings change above.
            base.ViewWillAppear(animated);
            StatusBarNeedsShow = true;
        }

        /// <summary>
        /// Views the did appear.
        /// </summary>
        /// <param name="animated">If set to <c>true</c> animated.</param>
        public override void ViewDidAppear(bool animated)
        {
            // Until the introduction key exists, the tab controller presents the introduction
            // starting at index 0 on each appearance.
            if (!Settings.Exists(Settings.SettingsKeys.HasFinishedIntroductionKey))
            {
                var parent = (TabBarController)TabBarController;
                parent.PresentIntroductionController(0);
            }

            // While a stored hidden flag is true, DiscountCardHiddenController is presented over
            // the tab controller on every appearance.
            if (Settings.Exists(Settings.SettingsKeys.IsDiscountCardHidden) )
            {
                var discountCardHidden = Settings.TryGet<bool?>(Settings.SettingsKeys.IsDiscountCardHidden);

                if (discountCardHidden == true)
                {
                    var parent = (TabBarController)TabBarController;
                    parent.PresentViewController(new DiscountCardHiddenController(), true, null);
                }
            }

            var isDiscountCardShown = Settings.TryGet<bool?>(Settings.SettingsKeys.IsDiscountCardShownKey);

            isDiscountCardShown = isDiscountCardShown !=null && isDiscountCardShown.Value == true;

            // Overlay visibility mirrors the shown flag, with a missing flag treated as false.
            DiscountCardOverlay.Hidden = !isDiscountCardShown.Value;

            // The app is held to portrait each time this screen appears.
            RootHomeViewController.Instance.Orientation = UIInterfaceOrientationMask.Portrait;

            base.ViewDidAppear(animated);
        }

        /// <summary>
        /// Views the will disappear.
        /// </summary>
        /// <param name="animated">If set to <c>true</c> animated.</param>
        public override void ViewWillDisappear(bool animated)
        {
            base.ViewWillDisappear(animated);
        }

        /// <summary>
        /// Views the did disappear.
        /// </summary>
        /// <param name="animated">If set to <c>true</c> animated.</param>
        public override void ViewDidDisappear(bool animated)
        {
            var spCodeFromControllers = Settings.TryGet<string>(Settings.SettingsKeys.PostCodeKey);

            // Bring the screen up the discount card screen if the post code or locaton flag is associated with the previous
            // searches. This will handle the behavior when the user leaves the app when default search is being launched.
            var locSettingsa = Settings.TryGet<Location>(Settings.SettingsKeys.LocationKey);

            // Same guard as the launch search in ViewWillAppear, but the stored launch flag is not
            // cleared here.
            if (locSettingsa != null && !locSettingsa.HasExpired(Settings.SettingsKeys.LocationKey) && string.IsNullOrEmpty(spCodeFromControllers))
            {
                Search(locSettingsa.Coordinates, locSettingsa.Name);
            }

            // _spinner is null before SetupMapScreen has run and after Dispose, so it is checked
            // first.
            if (_spinner != null)
            {
                _spinner.Hidden = true;
            }

            base.ViewDidDisappear(animated);
        }      

        /// <summary>
        /// Will rotate.
        /// </summary>
        /// <param name="toInterfaceOrientation">To interface orientation.</param>
        /// <param name="duration">Duration.</param>
        public override void WillRotate(UIInterfaceOrientation toInterfaceOrientation, double duration)
        {
            base.WillRotate(toInterfaceOrientation, duration);
        }

        /// <summary>
        /// Releases the resources used by the controller.
        /// </summary>
        /// <param name="disposing">If set to <c>true</c> disposing.</param>
        protected override void Dispose(bool disposing)
        {
            // Fields are released after base.Dispose; _mapView and _searchBar are null until the
            // view has loaded.
            base.Dispose(disposing);
            // Release any cached data, images, etc. that aren't in use.
            _positionAnnotation?.Dispose();
            _annotations = null;
            _mapView?.Dispose();
            _searchBar?.Dispose();
            _webViewController = null;

            _discountCard = null;
            _webViewController = null;
            _mapView = null;
            _searchBar = null;
            _positionAnnotation = null;
            _findPharmacyDescText = null;
            _findPharmacyText = null;
            _numberToolBar = null;
            _expandMapButton = null;
            _showDiscountCardButton = null;
            _findLocationButton = null;
            _spinner = null;
            _expandImage = null;
            _shrinkImage = null;
            _mapBackgroundView = null;
            _centerMapButton = null;
            _searchTopLayoutConstraints = null;
            _searchMiddleLayoutConstraints = null;
            _mapBottomLayoutConstrant = null;
            _searchOverlayButton = null;
            _locationManager = null;
            _mapTapRecogniser = null;
        }
        #endregion

        #region Update Methods
        /// <summary>
        /// Updates the pharmacies.
        /// </summary>
        /// <param name="searchResponse">Search response.</param>
        public void UpdatePharmacies(PharmacySearchResponse searchResponse)
        {
            // The response and its inner response must both be non-null. Its pharmacies list sets
            // the pin order.
            List<Location> sortedPharmacyLocations = searchResponse.response.pharmacies;

            // Remove all the existing pins
            RemoveAnnotations();
            // Old pins are removed and the list is rebuilt, so no pin from an earlier search
            // remains.
            _annotations = new List<MapAnnotation>();

            void UpdateAnnotation(int index)
            {
                var loc = sortedPharmacyLocations[index];

                // A pin is skipped only when both coordinates are 0: 0,0 is dropped, but 0,12.5
                // still gets a pin.
                if (loc.Coordinates.Latitude != 0 || loc.Coordinates.Longitude != 0)
                {
                    var annotation = new PharmacyAnnotation(loc);
                    _mapView.AddAnnotation(annotation);
                    _annotations.Add(annotation);
                }

            }

            for (var ind = 0; ind < sortedPharmacyLocations.Count; ind++)
                UpdateAnnotation(ind);

            // Setting the current location.
            var strLocation = string.Format("{0},{1}", SearchManager.cDefaultLatitude.ToString(), SearchManager.cDefaultLongitude.ToString());
            // The marker position falls back in order: the live saved location, then the device
            // fix, then the default coordinate parsed from "lat,long".
            var location = new Location(strLocation);

            var locSettings = Settings.TryGet<Location>(Settings.SettingsKeys.LocationKey);

            if (locSettings != null && !locSettings.HasExpired(Settings.SettingsKeys.LocationKey))
            {
                location = locSettings;
            }
            else if (LocationManager.Location() != null)
            {
                var latitude = LocationManager.Location().Latitude;
                var longitude = LocationManager.Location().Longitude;

                strLocation = string.Format("{0},{1}", latitude.ToString(), longitude.ToString());
                location = new Location(strLocation);
            }

            var searchResponse1 = searchResponse;
            // The position marker is added after all pharmacy pins, so it is always the list's
            // final entry.
            _positionAnnotation = new PositionAnnotation(location);
            _mapView.AddAnnotation(_positionAnnotation);
            _annotations.Add(_positionAnnotation);

            // The table is detached here and added back below. Removing a view from its superview
            // drops the constraints tied to it, so the pins added later start fresh.
            if (SearchResultView.Hidden == false)
            {
                SearchResultView.RemoveFromSuperview();
            }
            
            SearchResultView.BackgroundColor = UIColor.White;
            SearchResultView.DataSource = new SearchResultDataSource();

            // A total_available above 0 selects the pharmacy table source and delegate; 0 or less
            // selects the general ones. Both get the same pharmacies list, and each delegate also
            // gets this controller.
            if (searchResponse1.response.total_available > 0)
            {
                SearchResultView.WeakDataSource = new SearchTableSource(searchResponse1.response.pharmacies);
                SearchResultView.WeakDelegate = new SearchTableDelegate(searchResponse1.response.pharmacies, this);
            }
            else
            {
                SearchResultView.WeakDataSource = new SearchGeneralTableSource(searchResponse1.response.pharmacies);
                SearchResultView.WeakDelegate = new SearchGeneralTableDelegate(searchResponse1.response.pharmacies, this);
            }

            SearchResultView.ReloadData();

            View.AddSubview(SearchResultView);     

            // The height follows the content up to 200 points: content of 340 gives 200, and
            // content of 120 gives 120.
            if (SearchResultView.Hidden == false)
            {
                SearchResultView.AutoPinEdgeToSuperviewSafeArea(ALEdge.Left, 5);
                SearchResultView.AutoPinEdgeToSuperviewSafeArea(ALEdge.Right, 5);
                SearchResultView.AutoPinEdge(ALEdge.Top, ALEdge.Bottom, _searchBar, 5, ALRelation.GreaterThanOrEqual);
                if (SearchResultView.ContentSize.Height > 200) 
                {
                    SearchResultView.AutoSetDimension(ALDimension.Height, 200);
                }
                else
                {
                    SearchResultView.AutoSetDimension(ALDimension.Height, (float)SearchResultView.ContentSize.Height);
                }                
            }
        }

        public void SelectAnnotation(int index)
        {
            // Only the lookup runs off the main thread, in the list as it is now; an index past the
            // end throws inside the task, where nothing observes it.
            var annotations = _annotations;
            Task.Run(() =>
            {
                var ann = annotations?[index];
                if (ann != null)
                {
                    // Selecting the pin and centering the map touch MapKit, so they return to the
                    // main thread.
                    BeginInvokeOnMainThread(() =>
                    {
                        _mapView.SelectAnnotation(ann, true);
                        CenterMapToPin(ann);
                    });
                }
            });            
        }

        void RemoveAnnotations()
        {
            // Before the first UpdatePharmacies the list is null and nothing is removed. Otherwise
            // the list is copied to an array for the call.
            if (_annotations != null)
                _mapView.RemoveAnnotations(_annotations.ToArray());
        }

        public void SetRow(int index)
        {
            // index must fall within the pharmacies of SearchManager's stored response. That model
            // fills the discount card.
            var model = SearchManager.SearchResponse.response.pharmacies[index];

            _discountCard.PopulateDiscountCard(model);
        }

        /// <summary>
        /// Location off marks the card hidden, refreshes and stops. Otherwise it searches from the
        /// device location, which may be null, then either unhides the card or, when the card was
        /// shown, restores the buttons and the overlay.
        /// </summary>
        async void RefreshOnResume()
        {
            if (!LocationManager.IsLocationEnabled())
            {
                Settings.Set(Settings.SettingsKeys.IsDiscountCardHidden, true);
                UpdateMapDetailsView(null);
                return;
            }

            var isDiscountCardShown = Settings.TryGet<bool?>(Settings.SettingsKeys.IsDiscountCardShownKey);

            isDiscountCardShown = isDiscountCardShown != null && isDiscountCardShown.Value;

            Search(LocationManager.Location());

            // Unlike ViewWillAppear, this branch leaves the shown flag true and makes the overlay
            // visible.
            if (!isDiscountCardShown.Value)
            {
                Settings.Set(Settings.SettingsKeys.IsDiscountCardHidden, false);
                UpdateMapDetailsView(null);
            }
            else
            {
                _expandMapButton.Hidden = false;
                _centerMapButton.Hidden = false;
                _findLocationButton.Hidden = false;
                _discountCard.Reset();
                DiscountCardOverlay.Hidden = false;
                UpdateMapDetailsView(null);
            }          
        }
        #endregion
    }
}
