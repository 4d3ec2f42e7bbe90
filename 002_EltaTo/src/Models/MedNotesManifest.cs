using System.Linq;

using Newtonsoft.Json;
using Xamarin.Essentials;

namespace EltaTo.Models
{
    /// <summary>
    /// Identifies details about the manifest.
    /// </summary>
    [Preserve(AllMembers = true)]
    [JsonObject(MemberSerialization.OptIn)]
    public class MedNotesManifest
    {
        /// <summary>
        /// Data names the attribute the script content is stored under, while url is the script's
        /// source. Both are plain strings and null when absent.
        /// </summary>
        private string data;
        private string url;

        /// <summary> Initializes a new instance of the <see cref="MedNotesManifest" /> class. </summary>
        [JsonConstructor]
        public MedNotesManifest() { } // constructor for custom serialization

        /// <summary> Gets the attribute to store the data containing the Json Script to be passed to and from the target script. </summary>
        [JsonProperty("data")]
        public string Data { set { data = value; } }

        /// <summary> Gets the url that is the target source of the Json Script to be stored according to the attribute. </summary>
        [JsonProperty("url")]
        public string Url { set { url = value; } }
    }
}
