using Newtonsoft.Json;
using Xamarin.Essentials;

namespace EltaTo.Models
{
    /// <summary>
    /// Identifies the settings to submit and interact with the MedNotes support service.
    /// </summary>
    [Preserve(AllMembers = true)]
    [JsonObject(MemberSerialization.OptIn)]
    public class ApiMedNotesSetting
    {
        /// <summary>
        /// Filled only from the nested "jsMapping" object. The chain jsMapping, then manifest, must
        /// all be present for the manifest values to be non-null.
        /// </summary>
        private MedNotesJsMapping jsMapping;

        /// <summary> Initializes a new instance of the <see cref="ApiMedNotesSetting" /> class. </summary>
        [JsonConstructor]
        public ApiMedNotesSetting() { } // constructor for custom serialization

        /// <summary> Gets the jsMapping to retrieve the underlying JSON properties. </summary>
        [JsonProperty("jsMapping")]
        public MedNotesJsMapping JsMapping { set { jsMapping = value; } }
    }
}
