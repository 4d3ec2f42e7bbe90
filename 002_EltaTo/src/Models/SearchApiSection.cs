using Newtonsoft.Json;
using Xamarin.Essentials;

namespace EltaTo.Models
{
    /// <summary>
    /// Identifies a set of settings to lookup a resultset in order to receive a JSON response.
    /// </summary>
    [Preserve(AllMembers = true)]
    [JsonObject(MemberSerialization.OptIn)]
    public class SearchApiSection
    {
        /// <summary>
        /// Results locates the container of sections. Heading and items are read per section, so
        /// their paths are relative to one section.
        /// </summary>
        private string results;
        private string heading;
        private string items;
        /// <summary> Initializes a new instance of the <see cref="SearchApiSection" /> class. </summary>
        [JsonConstructor]
        public SearchApiSection() { } // constructor for custom serialization

        /// <summary> Gets the path to the results container. </summary>
        [JsonProperty("results")]
        public string Results { get { return results; } set { results = value; } }

        /// <summary> Gets the path to the heading object on the section container. </summary>
        [JsonProperty("heading")]
        public string Heading { get { return heading; } set { heading = value; } }

        /// <summary> Gets the path to the items container. </summary>
        [JsonProperty("items")]
        public string Items { get { return items; } set { items = value; } }
    }
}
