using WebKit;

namespace EltaTo.iOS.Controllers
{
    /// <summary>
    /// The home web view of the labeling screens.
    /// </summary>
    public static class HomeController
    {
        public static WKWebView Web { get; set; }

        /// <summary>
        /// The host of the URL, e.g. "m.pharmsite.example"; the text itself when it is no URL.
        /// </summary>
        public static string DomainFromUrl(string url)
        {
            return Foundation.NSUrl.FromString(url)?.Host ?? url;
        }
    }
}
