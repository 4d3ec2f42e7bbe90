using Newtonsoft.Json;
using Xamarin.Essentials;

namespace EltaTo.Models
{
    /// <summary>
    /// Identifies details about the manifest based attribute settings.
    /// </summary>
    [Preserve(AllMembers = true)]
    [JsonObject(MemberSerialization.OptIn)]
    public class MedNotesJsMapping
    {
        /// <summary>
        /// Stays null when "manifest" is absent even if "jsMapping" exists, so readers must allow
        /// for a partially filled chain.
        /// </summary>
        private MedNotesManifest manifest;

        /// <summary> Initializes a new instance of the <see cref="MedNotesJsMapping" /> class. </summary>
        [JsonConstructor]
        public MedNotesJsMapping() { } // constructor for custom serialization

        /// <summary> Gets the manifest settings. </summary>
        [JsonProperty("manifest")]
        public MedNotesManifest Manifest { set { manifest = value; } }
    }
}
