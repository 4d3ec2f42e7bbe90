/*
 * Hosts a web view inside browserContainer and connects it to native controls. SetupWebView
 * injects a script that runs at document start, registers the named message handlers, sets the
 * navigation and UI delegates, and observes estimatedProgress to drive a thin progress bar. Back,
 * forward and share exist twice, as toolbar items for portrait and as a web nav bar for landscape,
 * and PageChanged updates both from the web view's history after each navigation. The page address
 * is Url, or one built from NavigationManager's search state when there is one. Repeated memory
 * warnings tear the web view down.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using CoreGraphics;
using EltaTo.Managers;
using EltaTo.Models;
using EltaTo.Utilities;
using EltaTo.WebViewExtensions;
using EltaTo.iOS.Views;
using Foundation;
using MapKit;
using Newtonsoft.Json;
using UIKit;
using WebKit;
using Xamarin.Essentials;
using NavDelegate = EltaTo.iOS.WebControllers.WebNavigationDelegate;

namespace EltaTo.iOS.WebControllers
{
    [Register("GalmerexWebViewController")]
    public partial class GalmerexWebViewController : GalmerexViewController
    {
        /// <summary>
        /// Allocated once per process and used only as an identity token, so ObserveValue can
        /// recognise its own progress notifications.
        /// </summary>
        private static readonly IntPtr TOKEN_OBSERVE_PROGRESS = Marshal.AllocHGlobal(sizeof(int));
        private const int MAX_MEMORY_WARNINGS = 5;
        /// <summary>
        /// Counted in DidReceiveMemoryWarning; the fifth warning while a web view exists clears it.
        /// </summary>
        private int _memoryWarnings;
        private bool _hasChecked;
        private WebView _webView;
        private UIProgressView _progressView;
        private WebScriptMessageHandler _scriptHandler;
        private UIBarButtonItem _navBackButton;
        private UIBarButtonItem _navForwardButton;
        private UIBarButtonItem _navShareButton;
        private UIView _webNavBar;
        private NSLayoutConstraint _webNavBarHeightConstraint;
        private UIButton _webBackButton;
        private UIButton _webForwardButton;
        private UIButton _webShareButton;
        /// <summary>
        /// Set the first time progress reaches 1.0, so orientation handling runs once per
        /// controller.
        /// </summary>
        private bool _hasLoaded;
        /// <summary>
        /// Kept so SetCanGoBack can remove the same constraints later.
        /// </summary>
        private NSLayoutConstraint[] _webViewConstraints;
        private PrintView _printView;
        /// <summary>
        /// Kept for the share sheet, which reads it in ShareHandler.
        /// </summary>
        private string _pageDescription;
        public override string ScreenName => nameof(GalmerexWebViewController);

        public GalmerexWebViewController() { }

        public GalmerexWebViewController(IntPtr handle) : base(handle) { }

        public override void ViewDidLoad()
        {
            base.ViewDidLoad();
            
            // Normalises Url before the web view is built.
            SetUrl(Url);

            // SetupWebView creates the nav buttons through SetOrientation, so it must run before
            // SetCanGoBack and SetCanGoForward use them below.
            SetupWebView();

            // Perform any additional setup after loading the view, typically from a nib
            lookupLabel.AutocapitalizationType = UITextAutocapitalizationType.AllCharacters;

            var tap = new UITapGestureRecognizer(() => View?.EndEditing(true));
            // With this false the web view still receives the taps that end editing.
            tap.CancelsTouchesInView = false;
            View.AddGestureRecognizer(tap);

            SetCanGoBack(false);
            SetCanGoForward(false);
            ActionBarVisible = false;
        }

        public override void WillRotate(UIInterfaceOrientation toInterfaceOrientation, double duration)
        {
	        base.WillRotate(toInterfaceOrientation, duration);

	        browserContainer.SetNeedsLayout();
        }

        private void GoForward(object sender, EventArgs e)
        {
            _webView.GoForward();
        }

        private void GoBack(object sender, EventArgs e)
        {
        	_webView.GoBack();
        }

        public string Url { set; get; }

        /// <summary>
        /// Reading this has a side effect: with a search state and a last state, it first records
        /// the web view's current address and history timestamp in NavigationManager.
        /// </summary>
        public string WebviewUrl
        {
	        get
	        {
                if (NavigationManager.Instance.SearchState == null)
                    return Url;

	        	var state = NavigationManager.Instance.SearchState;

				// update our last state with our web state
                var lastState = NavigationManager.Instance.LastState;
                if (lastState != null)
                {
                    // Prefers the timestamp of the back item, falls back to the current item, and
                    // uses 0 and no URL when there is no web view or no page yet.
                    long timestamp = _webView?.CanGoBack ?? false
                        ? _webView.BackForwardList.BackItem.Timestamp
                        : _webView?.BackForwardList.CurrentItem?.Timestamp ?? 0;

                    NavigationManager.Instance.UpdateLastState(_webView?.Url?.AbsoluteString, timestamp, false);
                }
	        	
                // build URL from our pharmacies
              	string url = $"{AppConstants.WebUrl}/medication/search-for-pharmacy-prices/";
                // With a slug, zip 12345 and distance 10 the result is
                // ".../search-for-pharmacy-prices/{slug}/?searchquery=12345&preference=zip&type=pharmacy&distance=10".
                // Without a zip the distance opens the query string instead:
                // ".../{slug}/?distance=10".
                string slug = state.DrugSlug;
                if (!String.IsNullOrEmpty(slug))
                {
                    url += $"{slug}/";
                }
                var zip = state.ZipCode;
                if (!String.IsNullOrEmpty(zip))
                {
                $"?searchquery={zip}&preference=zip&type=pharmacy" .Then(it => url += it);
                }
                var distance = state.Distance;
                if (!String.IsNullOrEmpty(distance))
                {
                    var add = String.IsNullOrEmpty(zip) ? "?" : String.Empty;
                    var sep = add.Equals("?") ? String.Empty : "&";
                    url += $"{add}{sep}distance={distance}";
                }
                
                return url;
	        }
        }

        /// <summary>
        /// Write-only; the value is dropped when there is no web view.
        /// </summary>
        public string WebViewShareUrl
		{
			set
			{
				_webView?.Let(it =>
					it.SetNativeShareUrl(value));
			}
		}

        public NSUrl FailedUrl { set; get; }

        private void SetupWebView()
        {
            // The scripts and handlers are added to the configuration before the web view is
            // created, since WKWebView copies its configuration when it is initialised.
            var config = new WKWebViewConfiguration();
            SetupContentController(config);
            
            // Starts at the container's frame; the constraints below take over the layout.
            _webView = new WebView(browserContainer.Frame, config);
            _webView.NavigationDelegate = new NavDelegate(this);
            _webView.UIDelegate = new UiDelegate(this);
            _webView.TranslatesAutoresizingMaskIntoConstraints = false;
            // Paired with the RemoveObserver calls in ClearWebView and LaunchFailedExternal; the
            // token marks these notifications in ObserveValue.
            _webView.AddObserver(this, WebView.EstimatedProgressKey, NSKeyValueObservingOptions.New, TOKEN_OBSERVE_PROGRESS);

            browserContainer.AddSubview(_webView);
            // Pinned to the container's safe area at the top and sides, with the bottom pinned to
            // the navigation controller's toolbar, so this needs a navigation controller.
            _webViewConstraints = new []{
                _webView.WhenToolbar().WhenTop().EqualTo(browserContainer.SafeAreaLayoutGuide.TopAnchor),
                _webView.WhenToolbar().WhenBottom().EqualTo(NavigationController.Toolbar.TopAnchor),
                _webView.WhenToolbar().WhenLeading().EqualTo(browserContainer.SafeAreaLayoutGuide.LeadingAnchor),
                _webView.WhenToolbar().WhenTrailing().EqualTo(browserContainer.SafeAreaLayoutGuide.TrailingAnchor)
            };
            NSLayoutConstraint.ActivateConstraints(_webViewConstraints);
            
            _progressView = new UIProgressView(UIProgressViewStyle.Bar);
            _progressView.TranslatesAutoresizingMaskIntoConstraints = false;
            _progressView.ProgressTintColor = UIColor.White;
            _progressView.TrackTintColor = UIColor.Green;
            browserContainer.AddSubviews(new[] { _progressView });
            // A 2 pt bar laid across the web view, 4 pt below its top edge.
            NSLayoutConstraint.ActivateConstraints(new[]
            {
                _progressView.Height().EqualTo(2),
                _progressView.WhenToolbar().WhenLeading() == _webView.WhenToolbar().WhenLeading(),
                _progressView.WhenToolbar().WhenTrailing() == _webView.WhenToolbar().WhenTrailing(),
                _progressView.WhenToolbar().WhenTop() == _webView.WhenToolbar().WhenTop()+4
            });
            
            // Starts in the portrait layout, with the toolbar buttons and with the tab and
            // navigation bars visible.
            SetOrientation(false);
            ShowWebNavBar(false);
        }

        public void SetupContentController(WKWebViewConfiguration config)
        {
            _scriptHandler = new WebScriptMessageHandler(this);

            // Defines DDConfig.isIOS before any page script runs; the true argument limits it to
            // the main frame.
            var source = $"var DDConfig = {{}}; DDConfig.isIOS = true;";
            var script = new WKUserScript(new NSString(source), WKUserScriptInjectionTime.AtDocumentStart, true);
            config.UserContentController.AddUserScript(script);

            // Each name becomes window.webkit.messageHandlers.<name> for page script, and all of
            // them route to the same _scriptHandler.
            config.UserContentController.AddScriptMessageHandler(_scriptHandler, "prefs");
            config.UserContentController.AddScriptMessageHandler(_scriptHandler, "saveLocation");
            config.UserContentController.AddScriptMessageHandler(_scriptHandler, "track");
            config.UserContentController.AddScriptMessageHandler(_scriptHandler, "findDoctor");
            config.UserContentController.AddScriptMessageHandler(_scriptHandler, "findLocations");
            config.UserContentController.AddScriptMessageHandler(_scriptHandler, "deeplink");
            config.UserContentController.AddScriptMessageHandler(_scriptHandler, "galmerexCouponKeychainUuid");
            config.UserContentController.AddScriptMessageHandler(_scriptHandler, "pdf");
            config.UserContentController.AddScriptMessageHandler(_scriptHandler, "print");
        }

        public void ClearWebView()
        {
            if (_webView == null)
                return;
            
            // it's possible this view is not visible, a quick hack  somewhere else to clear doesn't work
            browserContainer.ClearSubviews();
            _webView.StopLoading();

            // The observer is removed before disposal; it was registered with the same key in
            // SetupWebView.
            _webView.RemoveObserver(this, WebView.EstimatedProgressKey);
            _webView.RemoveFromSuperview();
            
            _webView.Dispose();
            _webView = null;
        }
        
        public bool NavBarVisible { set; get; }
        
        public void ShowWebNavBar(bool show)
        {
            // Showing the web nav bar means hiding the tab bar and the navigation bar, and hiding
            // it shows them again.
            TabBarController.TabBar.Hidden = show;
            NavigationController.SetNavigationBarHidden(show, false);
        }
	    
        public void SetCanGoBack(bool enabled)
        {
            // Enabling back also removes the web view's constraints from the toolbar, when a
            // toolbar exists.
            if (enabled && NavigationController?.Toolbar != null)
	        {
		        NavigationController.Toolbar.RemoveConstraints(_webViewConstraints);
	        }
	        
            // The landscape button and the toolbar item are kept in the same state.
            _webBackButton.Enabled = enabled;
            _navBackButton.Enabled = enabled;
        }

        public void SetCanGoForward(bool enabled)
        {
            _webForwardButton.Enabled = enabled;
            _navForwardButton.Enabled = enabled;
        }

        public void SetCanShare(bool enabled)
        {
            _webShareButton.Enabled = enabled;
            _navShareButton.Enabled = enabled;
        }

        public override void ViewWillAppear(bool animated)
        {
	        SetUrl(Url);
	        // Also true when the web view is gone; LoadWebviewUrl then does nothing.
	        if (_webView?.Url == null)
	        {
		        LoadWebviewUrl();
	        }

	        base.ViewWillAppear(animated);
        }

        public override void ViewWillDisappear(bool animated)
        {
	        base.ViewWillDisappear(animated);
	        // Hides the toolbar that SetOrientation shows in portrait, so it does not carry over
	        // to the next screen.
	        NavigationController?.SetToolbarHidden(true, animated);
        }

        /// <summary>
        /// Loads WebviewUrl into the web view; nothing happens when it is no web address.
        /// </summary>
        public void LoadWebviewUrl()
        {
            WebviewUrl?.RequestUrl()?.Let(it => _webView?.LoadRequest(new NSUrlRequest(it)));
        }

        public override void DidReceiveMemoryWarning()
        {
            base.DidReceiveMemoryWarning();
            
            LogMemoryWarning();

            // Once the web view is gone, further warnings are logged but not counted.
            if (_webView == null) return;

            // Warnings one to four only count up; the fifth reaches 5 and clears the web view.
            if (++_memoryWarnings < MAX_MEMORY_WARNINGS)
                return;

            ClearWebView();
        }

        private void LogMemoryWarning()
        {
	        // Records the current Url and the count so far with the error.
	        var metadata = new Dictionary<string, string> ()
	        {
		            {"Url", Url },
		            {"Memory Warnings", $"{_memoryWarnings}" },
	        };
	        Microsoft.AppCenter.Crashes.Crashes.TrackError(new MemoryWarningException(), metadata);
        }

        /// <summary>
        /// Builds the web nav bar and the print view on the first call. In landscape the page gets
        /// the screen: the tab, navigation and tool bars give way to the web nav bar; in portrait the
        /// toolbar carries back, forward and share.
        /// </summary>
        private void SetOrientation(bool isLandscape)
        {
            if (_webNavBar == null)
            {
                _webBackButton = WebNavButton("Back", GoBack);
                _webForwardButton = WebNavButton("Forward", GoForward);
                _webShareButton = WebNavButton("Share", ShareHandler);
                _webNavBar = new UIView { TranslatesAutoresizingMaskIntoConstraints = false };
                _webNavBar.AddSubviews(_webBackButton, _webForwardButton, _webShareButton);
                // Only the bar's height and bottom are constrained, with the bottom pinned to the
                // container's safe-area bottom.
                _webNavBarHeightConstraint = _webNavBar.HeightAnchor.ConstraintEqualTo(44);
                NSLayoutConstraint.ActivateConstraints(new[] { _webNavBarHeightConstraint, _webNavBar.WhenToolbar().WhenBottom().EqualTo(ContainerView.SafeAreaLayoutGuide.BottomAnchor) });

                _navBackButton = new UIBarButtonItem("Back", UIBarButtonItemStyle.Plain, GoBack);
                _navForwardButton = new UIBarButtonItem("Forward", UIBarButtonItemStyle.Plain, GoForward);
                _navShareButton = new UIBarButtonItem("Share", UIBarButtonItemStyle.Plain, ShareHandler);
                SetToolbarItems(new[] { _navBackButton, _navForwardButton, _navShareButton }, false);

                _printView = new PrintView();
                // The print button prints with no follow-up URL.
                _printView.PrintButton.TouchUpInside += (sender, e) => Print(null);
                ContainerView.AddSubviews(_webNavBar, _printView);
            }

            // Portrait hides the web nav bar and shows the toolbar; landscape does the opposite.
            _webNavBar.Hidden = !isLandscape;
            NavigationController?.SetToolbarHidden(isLandscape, false);
            ShowWebNavBar(isLandscape);
        }

        private static UIButton WebNavButton(string title, EventHandler handler)
        {
            var button = new UIButton(UIButtonType.System);
            button.SetTitle(title, UIControlState.Normal);
            button.TouchUpInside += handler;
            return button;
        }
        
        public void SetUrl(string url)
        {
        	// Url changes only when the string turns into a request URL with an absolute string;
        	// otherwise it keeps its old value.
        	url?.RequestUrl()?.AbsoluteString?.Let(it =>
        	{
		        Url = it;
        	});
        }
        
        private bool IsTrackingDisabled => false;

        public void UpdateCookiesFromWebView(string cookieJar)
        {
        }
        
        public void LaunchFailedExternal()
        {
            _webView.LoadRequest(new NSMutableUrlRequest(new NSUrl("about:blank")));
			// The field is cleared before the observer is removed and the view disposed, so other
			// methods find no web view.
			_webView.Let(it =>
			{
				_webView = null;
                it.RemoveObserver(this, WebView.EstimatedProgressKey);
                it.RemoveFromSuperview();
                it.Dispose();
			});
            
            // If the system cannot open the failed URL, an alert showing it is raised on the main
            // thread.
            UIApplication.SharedApplication.OpenUrl(FailedUrl, new UIApplicationOpenUrlOptions(), (e) => {
                if (e == true)
				{
					return;
				}
	            MainThread.BeginInvokeOnMainThread(async () => await BasePage.DisplayAlert(null, "Problem launching URL\n" + FailedUrl, "Ok", () => { }));
            });
        }

        public void RetryFailed()
        {
            // Reloads and hides the failure buttons; NavigationCompleted shows them again if the
            // reload fails.
            _webView.Reload();
            webRetryButton.Hidden = true;
            webLaunchButton.Hidden = true;
        }

        /// <summary>
        /// After each load the page state is refreshed; a failed load offers retry and launch of
        /// its URL, which stays the failed URL until another load fails.
        /// </summary>
        public void NavigationCompleted(NSUrl url, bool isLoadError)
        {
            if (isLoadError)
                FailedUrl = url;
            webRetryButton.Hidden = !isLoadError;
            webLaunchButton.Hidden = !isLoadError;
            PageChanged(null);
        }
        
        public void HideWebview(bool hide)
		{
			BeginInvokeOnMainThread(() => 
			{
				_webView?.Let(it => it.Hidden = hide);
			});
		}

        /// <summary>
        /// Copies the link (the page's share link, else its address); closing the alert opens the
        /// share sheet with the link, title and description.
        /// </summary>
        public void ShareHandler(object sender, EventArgs args)
		{
			// The link comes from the page's share URL, then the page's current address, then Url.
			var link = _webView?.NativeShareUrl ?? _webView?.Url?.AbsoluteString ?? Url;
			UIPasteboard.General.String = link;
			var item = new ActivityItemProvider { Url = new NSUrl(link), Title = Title, PageDescription = _pageDescription };
			var shareSheet = new UIActivityViewController(new NSObject[] { item }, null) { ExcludedActivityTypes = ExcludedActivityTypes };

			var customAlert = UIAlertController.Create("Link copied", "", UIAlertControllerStyle.Alert);

			// The share sheet is presented from the alert's Close action, after the alert is
			// dismissed.
			var primaryAction = UIAlertAction.Create("Close", UIAlertActionStyle.Cancel, _ => PresentViewController(shareSheet, true, null));

			customAlert.AddAction(primaryAction);
			PresentViewController(customAlert, true, null);
		}

        /// <summary>
        /// Prints the page through WebPrintRenderer, with the screen's title in each header.
        /// </summary>
        public void Print(string postPrintUrl)
        {
            if (_webView == null)
                return;

            var printController = UIPrintInteractionController.SharedPrintController;
            // The renderer takes the controller's Title and the web view's print formatter.
            printController.PrintPageRenderer = new WebPrintRenderer(Title, _webView.ViewPrintFormatter);
            printController.Present(true, null);
        }

        private NSString[] ExcludedActivityTypes => new[]
        {
            UIActivityType.AssignToContact,
            UIActivityType.SaveToCameraRoll,
            UIActivityType.AddToReadingList
        };

        public void SetPageDescription(string description)
        {
            _pageDescription = description;
            _webView?.Let(it =>
	        {
		        // JsonConvert.ToString turns the text into a quoted, escaped JavaScript string
		        // literal.
		        it.EvaluateJavascript($"window.dd_page_description = {JsonConvert.ToString(description)}");
	        });
        }

        public void SetShareUrl(string url)
		{
            _webView?.Let(it =>
	        {
		        it.EvaluateJavascript($"window.dd_share_url = {JsonConvert.ToString(url)}");
	        });
        }

        /// <summary>
        /// Back, forward and share follow the history the web view reports.
        /// </summary>
        public void PageChanged(string postPrintUrl)
        {
            // With no web view, back, forward and share are all disabled.
            SetCanGoBack(_webView?.CanGoBack ?? false);
            SetCanGoForward(_webView?.CanGoForward ?? false);
            SetCanShare(_webView?.Url != null);
        }

        /// <summary>
        /// Sends page script messages to App Center analytics together with the current Url.
        /// </summary>
        public void SendLog(string message) =>
            Microsoft.AppCenter.Analytics.Analytics.TrackEvent("galmerexJavaScript", new Dictionary<string, string>()
            {
                {"Url", Url},
                {"message", message}
            });

        public bool IsMednotes => NavigationController?.TopViewController is MednotesViewController;
        
        public override void ObserveValue(NSString keyPath, NSObject ofObject, NSDictionary change, IntPtr context)
        {
            try
            {
                // Only this controller's progress notifications are handled here; all others go to
                // the base class.
                if (context == TOKEN_OBSERVE_PROGRESS && keyPath == "estimatedProgress")
                {
                    // The new value is the load fraction from 0 to 1, which the bar shows with
                    // animation.
                    var newValue = ((NSNumber) change["new"]).FloatValue;
                    _progressView.SetProgress(newValue, true);

                    // Returns until the first time progress reaches exactly 1.0; from then on
                    // _hasLoaded keeps the orientation call from running again.
                    if (!newValue.Equals(1.0f) || _hasLoaded)
                        return;
                    
                    _hasLoaded = true;
                    changeObserver.HandleOrientationChanged();
                    return;
                }

                base.ObserveValue(keyPath, ofObject, change, context);
            }
            catch (Exception e)
            {
                // Any failure while handling a notification hides the loading overlay.
                LoadingOverlay.Hide();
            }
        }
        
        private void ReleaseDesignerOutlets()
        {
        }
	}
}
