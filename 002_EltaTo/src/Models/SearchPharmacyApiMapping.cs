using System.Linq;

using Newtonsoft.Json;
using Xamarin.Essentials;

namespace EltaTo.Models
{
    /// <summary>
    /// Identifies a set of settings to lookup a location in order to receive a JSON response.
    /// </summary>
    [Preserve(AllMembers = true)]
    [JsonObject(MemberSerialization.OptIn)]
    public class SearchPharmacyApiMapping
    {
        /// <summary>
        /// Each field holds a key path into one item of the array found at "results", not a value
        /// from the response. A key missing from the settings file leaves its field null.
        /// </summary>
        private string results;
        /// <summary>
        /// Name and the address fields are read per item, so their paths are relative to an entry
        /// of the results array, not to the response root.
        /// </summary>
        private string name;
        private string address1;
        private string address2;
        private string city;
        private string state;
        private string zip;
        /// <summary>
        /// Latitude and longitude are kept as key paths like the other fields, so the coordinate
        /// values themselves are never stored here.
        /// </summary>
        private string latitude;
        private string longitude;
        /// <summary>
        /// Distance is measured from the place sent in the request, so it only exists in responses
        /// to a zip or location search.
        /// </summary>
        private string distance;
        private string phone;
        /// <summary>
        /// Location is a separate key from latitude and longitude, so a settings file may map
        /// either or both.
        /// </summary>
        private string location;

        /// <summary> Initializes a new instance of the <see cref="SearchPharmacyApiMapping" /> class. </summary>
        [JsonConstructor]
        public SearchPharmacyApiMapping() { } // constructor for custom serialization

        /// <summary> Gets the path to array object with entry point to all items in the JSON response. </summary>
        [JsonProperty("results")]
        public string Results { get { return results; } set { results = value; } }

        /// <summary> Gets the path to the results array. </summary>
        public string Result => results;

        /// <summary> Gets the path from the array object to the name of the pharmacy. </summary>
        [JsonProperty("name")]
        public string Name { get { return name; } set { name = value; } }

        /// <summary> Gets the path from the array object to the first address line of the pharmacy. </summary>
        [JsonProperty("address1")]
        public string Address1 { get { return address1; } set { address1 = value; } }

        /// <summary> Gets the path from the array object to the second address line of the pharmacy. </summary>
        [JsonProperty("address2")]
        public string Address2 { get { return address2; } set { address2 = value; } }

        /// <summary> Gets the path from the array object to the city of the pharmacy. </summary>
        [JsonProperty("city")]
        public string City { get { return city; } set { city = value; } }

        /// <summary> Gets the path from the array object to the state of the pharmacy. </summary>
        [JsonProperty("state")]
        public string State { get { return state; } set { state = value; } }

        /// <summary> Gets the path from the array object to the zip of the pharmacy. </summary>
        [JsonProperty("zip")]
        public string Zip { get { return zip; } set { zip = value; } }

        /// <summary> Gets the path from the array object to the latitude of the pharmacy. </summary>
        [JsonProperty("latitude")]
        public string Latitude { get { return latitude; } set { latitude = value; } }

        /// <summary> Gets the path from the array object to the longitude of the pharmacy. </summary>
        [JsonProperty("longitude")]
        public string Longitude { get { return longitude; } set { longitude = value; } }

        /// <summary> Gets the path from the array object to the distance relative to the located searched in the request. </summary>
        [JsonProperty("distance")]
        public string Distance { get { return distance; } set { distance = value; } }

        /// <summary> Gets the path from the array object to the phone number of the pharmacy. </summary>
        [JsonProperty("phone")]
        public string Phone { get { return phone; } set { phone = value; } }

        /// <summary> Gets the path from the array object to the location identifier. </summary>
        [JsonProperty("location")]
        public string Location { get { return location; } set { location = value; } }
    }
}
