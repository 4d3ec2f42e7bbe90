/*
 * Decides, for a web view hosted in a controller, which navigations load, which are cancelled, and
 * which open as a new pushed labeling screen, and reports each finished load to the host. The
 * action policy uses the static Constants.Temp for two things: to mark a labeling host and to
 * remember a forward-list URL. Links that target no main frame on a labeling host push a
 * WebLabelingController, which shares a fresh CancellationTokenSource with this delegate. The
 * response policy cancels HTTP 404 responses. Start, failure and finish callbacks set the user
 * agent, track an error flag and feed CompleteNavigation. Destroy undoes the constructor's
 * AccessResolved subscription.
 */
using System;
using System.Threading;
using EltaTo.iOS.Controllers;
using EltaTo.Managers;
using EltaTo.Models;
using Foundation;
using ServerConnection;
using UIKit;
using WebKit;
using Xamarin.Essentials;

namespace EltaTo.iOS.WebControllers
{
    using Constants = EltaTo.Models.Constants;

    public class WebNavigationDelegate : WKNavigationDelegate
    {
        /// <summary>
        /// The host whose navigation controller receives the pushes and pops below; it is set once,
        /// by the constructor, through the private setter.
        /// </summary>
        UIViewController viewController;
        /// <summary>
        /// Shared with the screen pushed most recently, so either side can cancel the other's
        /// pending work.
        /// </summary>
        CancellationTokenSource cancelTokenSource;
        CancellationToken cancelToken;
        /// <summary>
        /// False from a provisional start until CompleteNavigation runs; Destroy also clears it.
        /// </summary>
        bool isComplete = false;
        /// <summary>
        /// Set by either failure callback and cleared only in CompleteNavigation, so a provisional
        /// failure is reported by the next completion.
        /// </summary>
        bool isLoadError = false;

        UIViewController _viewController
        {
            set
            {
                viewController = value;
            }
        }

        /// <summary>
        /// Lets the creating controller hand in the token pair it shares with this delegate, as
        /// done for a pushed screen's Navigator further down.
        /// </summary>
        public CancellationTokenSource CancelTokenSource
        {
            set
            {
                cancelTokenSource = value;
            }
        }


        public CancellationToken CancelToken
        {
            set
            {
                cancelToken = value;
            }
        }


        public bool IsComplete
        {
            set {
                isComplete = value;
            }
        }


        public bool IsLoadError
        {
            set
            {
                isLoadError = value;
            }
        }

        /// <summary>
        /// The subscription keeps a reference to this delegate in the manager's event until Destroy
        /// removes it.
        /// </summary>
        public WebNavigationDelegate(UIViewController controller )
        {
            _viewController = controller;

            AuthenticationManager.Current.AccessResolved += AuthenticationAccessResolved;
        }

        /// <summary>
        /// Only logs; the access result does not change any navigation state here.
        /// </summary>
        void AuthenticationAccessResolved(object sender, AccessResolvedEventArgs e)
        {
            System.Diagnostics.Debug.WriteLine("WebNavigationDelegate AccessResolved");
        }

        /// <summary>
        /// Declared async void, so WebKit gets no task back; every path below calls decisionHandler
        /// exactly once before returning.
        /// </summary>
        async public override void DecidePolicy(WKWebView webView, WKNavigationAction navigationAction, Action<WKNavigationActionPolicy> decisionHandler)
        {
            // While browsing is flagged as in-browser, every navigation is cancelled and the host
            // is popped.
            if (EltaTo.Models.Constants.InBrowser == true)
            {

                viewController.NavigationController.PopViewController(true);
                decisionHandler(WKNavigationActionPolicy.Cancel);
                return;
            }

            // A URL carrying this marker rebuilds the admin tabs. A new web view loads the login
            // URL with the app delegate's device token and becomes the first tab, beside the
            // settings navigation. The current screen is then removed and popped, and the original
            // request is cancelled.
            if (navigationAction.Request.Url.AbsoluteString.Contains("access:=need_admin"))
            {
                AppDelegate appDelegate = (AppDelegate)UIApplication.SharedApplication.Delegate;
                var accessUrl = new NSUrl("https://www.pharmsite.example/login/?device_token=" + appDelegate.Token + "&access=true");
                WKWebView tempWebView = new WKWebView(viewController.View.Frame, new WKWebViewConfiguration());
                tempWebView.LoadRequest(new NSUrlRequest(accessUrl));

                var refreshController = new UIViewController();
                refreshController.View.AddSubview(tempWebView);
                refreshController.TabBarItem = new UITabBarItem(UITabBarSystemItem.More, 100);

                appDelegate.adminTabs.ViewControllers = new UIViewController[] { refreshController, appDelegate.settingsNav };
                appDelegate.adminTabs.SelectedIndex = 0;

                viewController.View.RemoveFromSuperview();
                viewController.NavigationController.PopViewController(true);

                decisionHandler(WKNavigationActionPolicy.Cancel);
                return;
            }


            System.Diagnostics.Debug.WriteLine("nav.TargetFrame: " + navigationAction.TargetFrame);
            // Temp is "" only for labeling screens; that empty value is what lets the branch below
            // open links in new screens. An empty value left by another screen is decided again.
            if (string.IsNullOrEmpty(EltaTo.Models.Constants.Temp))
            {
                if (viewController.ToString().Contains("EltaTo_iOS_Controllers_WebLabelingController"))
                    EltaTo.Models.Constants.Temp = "";
                else
                    EltaTo.Models.Constants.Temp = null;
            }
            System.Diagnostics.Debug.WriteLine("decision: NavigationHost" + EltaTo.Models.Constants.Temp );
            System.Diagnostics.Debug.WriteLine("decision: NavigationHost" + viewController.ToString());

            // Taken only for links that target no frame or a non-main frame while Temp is empty;
            // by this point, the step above has left Temp empty only on a labeling host.
            if ((navigationAction.TargetFrame == null || navigationAction.TargetFrame.MainFrame == false) && EltaTo.Models.Constants.Temp == "")
            {

                // Ends with the second forward item's URL when there are two or more items. With
                // one item, index 1 throws after Temp already held item 0; the catch resets Temp
                // and reads item 0 again. With none, Temp stays empty or null.
                try
                {
                    EltaTo.Models.Constants.Temp = null;
                    EltaTo.Models.Constants.Temp = webView.BackForwardList.ForwardList[0].Url.ToString();
                    EltaTo.Models.Constants.Temp = webView.BackForwardList.ForwardList[1].Url.ToString();
                }
                catch (Exception e)
                {
                    System.Diagnostics.Debug.WriteLine("Constants.Error = " + e.Message);
                    EltaTo.Models.Constants.Temp = (viewController.ToString().Contains("EltaTo_iOS_Controllers_WebLabelingController")) ? "" : null;
                    try
                    {
                        EltaTo.Models.Constants.Temp = webView.BackForwardList.ForwardList[0].Url.ToString();
                    }
                    catch (Exception e1)
                    {
                        System.Diagnostics.Debug.WriteLine("Constants.Error = " + e1.Message);
                    }

                }

                // Opening the remembered forward URL again cancels the token source this delegate
                // last shared with a pushed screen, if any.
                if (EltaTo.Models.Constants.Temp != null &&
                    navigationAction.Request.Url.AbsoluteString == EltaTo.Models.Constants.Temp)
                {
                    System.Diagnostics.Debug.WriteLine("decision4: " + this.cancelTokenSource);
                    this.cancelTokenSource?.Cancel();
                }


                // When the back item equals the current page, or the current and requested URLs
                // match the two hard-coded site paths, the labeling screen pops its monograph
                // instead of pushing. The cast relies on the earlier check that left Temp empty
                // only for labeling hosts.
                if (webView.BackForwardList.BackItem?.Url.AbsoluteString == webView.Url.AbsoluteString ||
                    (webView.Request.Url.AbsoluteString.Contains("m.pharmsite.example/cons") && navigationAction.Request.Url.AbsoluteString.Contains("m.pharmsite.example/pregnancy/")))
                {
                    ((WebLabelingController)viewController).PopMonograph();
                    decisionHandler(WKNavigationActionPolicy.Cancel);
                    return;
                }


                // A fresh token source is made per pushed screen, so only the pushed controller and
                // this delegate share it.
                cancelTokenSource = new CancellationTokenSource();
                cancelToken = cancelTokenSource.Token;

                // The new screen and its Navigator get the same source and token, so one Cancel
                // reaches this delegate, the screen and its navigator.
                var newLabelingController = new WebLabelingController(navigationAction.Request.Url);
                newLabelingController.CancelTokenSource = this.cancelTokenSource;
                newLabelingController.CancelToken = this.cancelToken;
                newLabelingController.Navigator.CancelTokenSource = this.cancelTokenSource;
                newLabelingController.Navigator.CancelToken = this.cancelToken;

                // The decision is reported before the push, so WebKit is not kept waiting on the
                // animated transition.
                decisionHandler(WKNavigationActionPolicy.Allow);

                viewController.NavigationController.PushViewController(newLabelingController, true);
            }

            else if (viewController.ToString().Contains("EltaTo_iOS_Controllers_WebFDAController"))
                decisionHandler(WKNavigationActionPolicy.Cancel);

            else // WebView inside of Adminstrator (or any other view controller)
                decisionHandler(WKNavigationActionPolicy.Allow);
            }


        /// <summary>
        /// Only HTTP responses set error to their status code; any other response leaves 0 and is
        /// allowed. For example, status 404 is cancelled with an alert, while 500 or 503 is
        /// allowed.
        /// </summary>
        public override void DecidePolicy(WKWebView webView, WKNavigationResponse navigationResponse, Action<WKNavigationResponsePolicy> decisionHandler)
        {
            int error = 0;

            Console.Error.WriteLine(">> DecidePolicy navigationResponse = " + navigationResponse.Response + " >" + navigationResponse.Response.Url);


            System.Diagnostics.Debug.WriteLine("Error 0 ");
            if ((navigationResponse.Response as NSHttpUrlResponse) != null)
            {
                System.Diagnostics.Debug.WriteLine("Error 1");
                error = (int)((NSHttpUrlResponse)navigationResponse.Response).StatusCode;

                System.Diagnostics.Debug.WriteLine(Constants.Current.Page.ToString() + " - " + (EltaTo.Models.Constants.InternalSite || Constants.Current.Page >= 3).ToString() + " - " +
                    webView.BackForwardList.ForwardList.Length.ToString() + " - " + viewController.ToString().Contains("EltaTo_iOS_Controllers_WebLabelingController").ToString() 
                    + " - " + (webView.Url.AbsoluteString.Contains("http")) .ToString());
            }
            

            switch (error)
            {
                case 404:
                    // The alert's task is not awaited, so the cancel decision is given without
                    // waiting for the user to dismiss it.
                    viewController.ShowAlertWithActionsAsync("DDI Web News (Http Error: " + error + ")",
                                                                        "Unable to access data website (Http Error: " + error + ", Contact support@pharmsite.example)",
                                                                        ("OK", UIAlertActionStyle.Cancel, null)
                                                                    );
                    decisionHandler(WKNavigationResponsePolicy.Cancel);
                    break;
                default:
                    decisionHandler(WKNavigationResponsePolicy.Allow);
                    break;
            }
        }


        /// <summary>
        /// A failure after the page has committed still completes the navigation, so the host
        /// learns about the error at once.
        /// </summary>
        public override void DidFailNavigation(WKWebView webView, WKNavigation navigation, NSError error)
        {
            System.Diagnostics.Debug.WriteLine("Check Overall");
            isLoadError = true;
            CompleteNavigation(webView);
        }

        /// <summary>
        /// A provisional failure only raises the flag; the host hears of it at the next
        /// CompleteNavigation.
        /// </summary>
        public override void DidFailProvisionalNavigation(WKWebView webView, WKNavigation navigation, NSError error)
        {
            System.Diagnostics.Debug.WriteLine("Check 0");
            isLoadError = true;
        }

        /// <summary>
        /// Returns the static NetworkClient.IsConnected value.
        /// </summary>
        bool IsConnected
        {
            [System.Security.SecurityCritical]
            get
            {
                NetworkClient connection = new NetworkClient();
                return NetworkClient.IsConnected;
            }
        }

        /// <summary>
        /// Runs before each load, so the user agent chosen here applies to the request that is
        /// about to be sent.
        /// </summary>
        public override void DidStartProvisionalNavigation(WKWebView webView, WKNavigation navigation)
        {
            isComplete = false;                       // assume page is being loaded

            if (viewController.ToString().Contains("EltaTo_iOS_Controllers_WebLabelingController"))
            {
                // WebProcess keeps these values in a dictionary keyed by string, so repeated loads
                // overwrite the same keys instead of adding entries.
                var allTargetTerms = new NSString("*");
                WebProcess.Current.SetObjectforKeyedSubscript(NSObject.FromObject(allTargetTerms), new NSString("*"));
                // On labeling screens the agent is set on the web view navigating, by its own URL.
                WebProcess.Current.SetObjectforKeyedSubscript(NSObject.FromObject(allTargetTerms), new NSString(HomeController.DomainFromUrl(webView.Url.ToString())));

                // URLs without the site's domain string get the default agent; site pages get the
                // app's current agent.
                if (webView.Url.AbsoluteString.Contains("pharmsite.example") == false)
                {
                    webView.CustomUserAgent = Constants.UserAgentDefault;
                }
                else
                {
                    webView.CustomUserAgent = Constants.Current.UserAgent;
                }
            }
            else
            {
                var allTargetTerms = new NSString("*");
                WebProcess.Current.SetObjectforKeyedSubscript(NSObject.FromObject(allTargetTerms), new NSString("*"));

                // On other hosts, leaving the site also sets the shared
                // Constants.Current.UserAgent to the default. Later site pages on any screen,
                // which read that value, then get the default agent too.
                if (webView.Url.AbsoluteString.Contains("pharmsite.example") == false)
                {
                    webView.CustomUserAgent = Constants.UserAgentDefault;
                    Constants.Current.UserAgent = Constants.UserAgentDefault;
                }
                else
                {
                    webView.CustomUserAgent = Constants.Current.UserAgent;
                }
            }


        }


        /// <summary>
        /// Finishing passes through CompleteNavigation, together with any error flag left by an
        /// earlier provisional failure.
        /// </summary>
        public override void DidFinishNavigation(WKWebView webView, WKNavigation navigation)
        {
            System.Diagnostics.Debug.WriteLine("Check 1");

            CompleteNavigation(webView);
        }

        public override void DidCommitNavigation(WKWebView webView, WKNavigation navigation)
        {
            System.Diagnostics.Debug.WriteLine("Check 2");
        }

        /// <summary>
        /// Marks the load complete; a web screen refreshes its page state and, after a load error,
        /// offers retry and launch.
        /// </summary>
        void CompleteNavigation(WKWebView webView)
        {
            isComplete = true;
            (viewController as GalmerexWebViewController)?.NavigationCompleted(webView.Url, isLoadError);
            // Cleared after reporting, so a single error reaches the host only once.
            isLoadError = false;
        }


        /// <summary>
        /// Drops the shared token source without cancelling it, swaps in a default token that never
        /// cancels, and removes the AccessResolved handler.
        /// </summary>
        public void Destroy()
        {
            isComplete = false;
            this.CancelTokenSource = null;
            this.CancelToken  = new CancellationToken();
            AuthenticationManager.Current.AccessResolved -= AuthenticationAccessResolved;
            System.Diagnostics.Debug.WriteLine("WebNavigationDelegate Destroy() call");

        }

    }
}
