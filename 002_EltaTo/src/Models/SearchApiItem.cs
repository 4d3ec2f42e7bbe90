using System.Collections.Generic;

using Newtonsoft.Json;
using Xamarin.Essentials;

namespace EltaTo.Models
{
    /// <summary>
    /// Identifies a set of settings to handle the resultset item in order to receive a JSON response.
    /// </summary>
    [Preserve(AllMembers = true)]
    [JsonObject(MemberSerialization.OptIn)]
    public class SearchApiItem
    {
        /// <summary>
        /// Title, subtitle, url and auxiliaryLink are paths relative to one result item.
        /// </summary>
        private string title;
        private string subtitle;
        private string url;
        private string auxiliaryLink;
        /// <summary>
        /// Bound from "ignoreItemAttributes". Per the property's own note, only string values are
        /// matched, and an item whose value at the key path equals the given value exactly is
        /// dropped. A null or empty list drops nothing.
        /// </summary>
        private List<KeyValuePair<string, object>> ignoreItem;

        /// <summary> Initializes a new instance of the <see cref="SearchApiItem" /> class. </summary>
        [JsonConstructor]
        public SearchApiItem() { } // constructor for custom serialization

        /// <summary> Gets the path to the title object on the item. </summary>
        [JsonProperty("title")]
        public string Title { get { return title; } set { title = value; } }

        /// <summary> Gets the path to the subtitle object on the item. </summary>
        [JsonProperty("subtitle")]
        public string Subtitle { get { return subtitle; } set { subtitle = value; } }

        /// <summary> Gets the path to the url object on the item. </summary>
        [JsonProperty("url")]
        public string Url { get { return url; } set { url = value; } }

        /// <summary> Gets the path to the auxiliaryLink object on the item. </summary>
        [JsonProperty("auxiliaryLink")]
        public string AuxiliaryLink { get { return auxiliaryLink; } set { auxiliaryLink = value; } }

        /// <summary> Gets the list properties to ignore.  Only supports JSON path with string values.  If the key path determines that the value exactly matches the specified value, the result item will not be included in the search results. </summary>
        [JsonProperty("ignoreItemAttributes")]
        public List<KeyValuePair<string, object>> IgnoreItemAttributes
        {
            get { return ignoreItem; }
            set { ignoreItem = value; }
        }
    }
}
