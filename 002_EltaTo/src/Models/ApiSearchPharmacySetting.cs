using System.Linq;

using Newtonsoft.Json;
using Xamarin.Essentials;

namespace EltaTo.Models
{
    /// <summary>
    /// Stores settings to interact with api to search for Pharmacies based on zip or location coordinates.
    /// </summary>
    [Preserve(AllMembers = true)]
    [JsonObject(MemberSerialization.OptIn)]
    public class ApiSearchPharmacySetting
    {
        /// <summary>
        /// Filled only through the setters below during deserialization. With opt-in serialization
        /// a JSON key without a matching JsonProperty attribute is ignored, and any key missing
        /// from the file leaves its field null.
        /// </summary>
        private string url;
        private string parameterZip;
        private string parameterLocation;
        /// <summary>
        /// Stays null when the settings file has no "apiMapping" object, so code reading the
        /// response keys has nothing to look them up by.
        /// </summary>
        private SearchPharmacyApiMapping apiMapping;

        /// <summary> Initializes a new instance of the <see cref="ApiSearchPharmacySetting" /> class. </summary>
        [JsonConstructor]
        public ApiSearchPharmacySetting() { } // constructor for custom serialization

        /// <summary> Gets the base URL to get JSON response of the Providers or Pharmacy relative to a zip code, place, or location. </summary>
        [JsonProperty("url")]
        public string Url { get { return url; } set { url = value; } }

        /// <summary> Gets the zip code or place parameter of sending a geographic identifier. </summary>
        [JsonProperty("parameterZip")]
        public string ParameterZip { get { return parameterZip; } set { parameterZip = value; } }

        /// <summary> Gets the location parameter of sending a geographic coordinate set relative to latitude and longitude. </summary>
        [JsonProperty("parameterLocation")]
        public string ParameterLocation { get { return parameterLocation; } set { parameterLocation = value; } }

        /// <summary> Gets the definition of the entries to map the Json items to allow reading from the preferred keys in the response. </summary>
        [JsonProperty("apiMapping")]
        public SearchPharmacyApiMapping Mapping { get { return apiMapping; } set { apiMapping = value; } }
    }
}
