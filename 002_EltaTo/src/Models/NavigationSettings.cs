using System.Collections.Generic;
using Xamarin.Essentials;

using Newtonsoft.Json;

namespace EltaTo.Models
{
    /// <summary>
    /// Identifies the settings to navigate between URLs on the webview.
    /// </summary>
    [Preserve(AllMembers = true)]
    [JsonObject(MemberSerialization.OptIn)]
    public class NavigationSettings
    {
        /// <summary>
        /// Bound from "browserOnly", not "browserOnlyPaths". Either list stays null rather than
        /// empty when its key is absent.
        /// </summary>
        private List<string> browserOnlyPaths;
        private List<string> whiteList;

        /// <summary> Initializes a new instance of the <see cref="NavigationSettings" /> class. </summary>
        [JsonConstructor]
        public NavigationSettings() { } // constructor for custom serialization

        /// <summary> Gets the list of URLS to be sent to the native browser instead of displayed on the WebView. </summary>
        [JsonProperty("browserOnly")]
        public List<string> BrowserOnlyPaths { get { return browserOnlyPaths; } set { browserOnlyPaths = value; } }

        /// <summary> Gets the list of URLS to be whitelisted to be navigatable and displayed on the WebView. </summary>
        [JsonProperty("whiteList")]
        public List<string> WhiteList { get { return whiteList; } set { whiteList = value; } }
    }
}
