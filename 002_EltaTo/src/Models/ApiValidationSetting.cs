using Newtonsoft.Json;
using Xamarin.Essentials;

namespace EltaTo.Models
{
    /// <summary>
    /// Identifies the setting to use to perform a transaction validation request.
    /// </summary>
    [Preserve(AllMembers = true)]
    [JsonObject(MemberSerialization.OptIn)]
    public class ApiValidationSetting
    {
        /// <summary>
        /// The only value bound for validation, so an absent "url" key leaves this whole object
        /// without a target.
        /// </summary>
        private string url;

        /// <summary> Initializes a new instance of the <see cref="ApiValidationSetting" /> class. </summary>
        [JsonConstructor]
        public ApiValidationSetting() { } // constructor for custom serialization

        /// <summary> Gets the URL to call to validate the response to sent a transaction. </summary>
        [JsonProperty("url")]
        public string Url { get { return url; } set { url = value; } }
    }
}
