using CoreGraphics;
using EltaTo.WebViewExtensions;
using Foundation;
using WebKit;

namespace EltaTo.iOS.WebControllers
{
    /// <summary>
    /// The web screen's web view: it runs in the app's shared process pool and keeps the link that
    /// the native share button shares.
    /// </summary>
    public class WebView : WKWebView
    {
        /// <summary>
        /// The key path of the load progress, observed for the progress bar.
        /// </summary>
        public static readonly NSString EstimatedProgressKey = new NSString("estimatedProgress");

        public WebView(CGRect frame, WKWebViewConfiguration configuration)
            : base(frame, configuration.Then(it => it.ProcessPool = WebProcess.Current))
        {
        }

        /// <summary>
        /// The link the page asked to share instead of its own address; null shares the address.
        /// </summary>
        public string NativeShareUrl { get; private set; }

        public void SetNativeShareUrl(string url)
        {
            NativeShareUrl = url;
        }
    }
}
