using System.Linq;

using Newtonsoft.Json;
using Xamarin.Essentials;

namespace EltaTo.Models
{
    /// <summary>
    /// Stores settings to interact with api to search from a term input.
    /// </summary>
    [Preserve(AllMembers = true)]
    [JsonObject(MemberSerialization.OptIn)]
    public class ApiSearchWebSetting
    {
        /// <summary>
        /// Parameter is the query-string name the search term is sent under. Both fields stay null
        /// when their keys are absent.
        /// </summary>
        private string url;
        private string parameter;

        /// <summary> Initializes a new instance of the <see cref="ApiSearchWebSetting" /> class. </summary>
        [JsonConstructor]
        public ApiSearchWebSetting() { } // constructor for custom serialization

        /// <summary> Gets the base URL to get JSON response of the search results. </summary>
        [JsonProperty("url")]
        public string Url { get { return url; } set { url = value; } }

        /// <summary> Gets the parameter to send the term to search. </summary>
        [JsonProperty("parameter")]
        public string Parameter { get { return parameter; } set { parameter = value; } }
    }
}
