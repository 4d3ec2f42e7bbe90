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
        public string Query { get { return query; } set { query = value; } }

        /// <summary> Gets the path to count to retrieve total results. </summary>
        [JsonProperty("count")]
        public string Count { get { return count; } set { count = value; } }

        /// <summary> Gets the section mapping settings to capture chunks of results. </summary>
        [JsonProperty("section")]
        public SearchApiSection Section { get { return section; } set { section = value; } }

        /// <summary> Gets the item mapping settings to capture individual items within the result JSON. </summary>
        [JsonProperty("item")]
        public SearchApiItem Item { get { return item; } set { item = value; } }

        /// <summary> Gets the path to the sections array in search results. </summary>
        public string Result => section?.Results;

        /// <summary> Gets the pharmacy search mapping that the configuration holds beside this one. </summary>
        public SearchPharmacyApiMapping PharmacyMapping { get; set; }
    }
}
