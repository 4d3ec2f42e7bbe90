using System.Threading;
using Foundation;
using UIKit;
using WebKit;
using EltaTo.iOS.WebControllers;

namespace EltaTo.iOS.Controllers
{
    /// <summary>
    /// A labeling page in a screen of its own, which WebNavigationDelegate pushes for links aimed
    /// at no frame; the screen it opens shares its cancellation token.
    /// </summary>
    public class WebLabelingController : UIViewController
    {
        private readonly NSUrl _url;
        private WKWebView _webView;

        public WebLabelingController(NSUrl url)
        {
            _url = url;
            Navigator = new WebNavigationDelegate(this);
        }

        public CancellationTokenSource CancelTokenSource { get; set; }

        public CancellationToken CancelToken { get; set; }

        public WebNavigationDelegate Navigator { get; }

        public override void ViewDidLoad()
        {
            base.ViewDidLoad();

            _webView = new WKWebView(View.Bounds, new WKWebViewConfiguration()) { NavigationDelegate = Navigator };
            View.AddSubview(_webView);
            // The first labeling page becomes the home web view.
            HomeController.Web = HomeController.Web ?? _webView;
            _webView.LoadRequest(new NSUrlRequest(_url));
        }

        /// <summary>
        /// Leaves this monograph for the screen below.
        /// </summary>
        public void PopMonograph()
        {
            NavigationController?.PopViewController(true);
        }
    }
}
