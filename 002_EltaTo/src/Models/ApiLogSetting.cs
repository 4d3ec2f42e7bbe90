using System.Linq;

using Newtonsoft.Json;
using Xamarin.Essentials;

namespace EltaTo.Models
{
    /// <summary>
    /// Identifies the settings of the background job API used to log debug data from the app.
    /// </summary>
    [Preserve(AllMembers = true)]
    [JsonObject(MemberSerialization.OptIn)]
    public class ApiLogSetting
    {
        /// <summary>
        /// Stays null if the settings file has no "url" key. ApiLogSetting declares no constructor,
        /// so the default constructor is used for deserialization.
        /// </summary>
        private string url;

        /// <summary> Gets the URL to call to send data to the background job to handle logging or response. </summary>
        [JsonProperty("url")]
        public string Url { get { return url; } set { url = value; } }
    }
}
