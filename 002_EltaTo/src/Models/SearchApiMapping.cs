using Newtonsoft.Json;
using Xamarin.Essentials;

namespace EltaTo.Models
{
    /// <summary>
    /// Identifies a set of settings to lookup a term in order to receive a JSON response.
    /// </summary>
    [Preserve(AllMembers = true)]
    [JsonObject(MemberSerialization.OptIn)]
    public class SearchApiMapping
    {
        /// <summary>
        /// Query and count are paths from the response root, while section and item hold nested
        /// mappings read further down the result tree.
        /// </summary>
        private string query;
        private string count;
        /// <summary>
        /// Nested objects stay null if absent, so section and item paths must be checked before
        /// use.
        /// </summary>
        private SearchApiSection section;
        private SearchApiItem item;

        /// <summary> Initializes a new instance of the <see cref="SearchApiMapping" /> class. </summary>
        [JsonConstructor]
        public SearchApiMapping() { } // constructor for custom serialization

        /// <summary> Gets the path to query term object in search results. </summary>
        [JsonProperty("query")]
        public string Query { set { query = value; } }

        /// <summary> Gets the path to count to retrieve total results. </summary>
        [JsonProperty("count")]
        public string Count { set { count = value; } }

        /// <summary> Gets the section mapping settings to capture chunks of results. </summary>
        [JsonProperty("section")]
        public SearchApiSection Section { set { section = value; } }

        /// <summary> Gets the item mapping settings to capture individual items within the result JSON. </summary>
        [JsonProperty("item")]
        public SearchApiItem Item { set { item = value; } }
    }
}
