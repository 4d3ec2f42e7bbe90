using Newtonsoft.Json;
using Xamarin.Essentials;

namespace EltaTo.Models
{
    /// <summary>
    /// Identifies the settings to respond to events within the native application.
    /// </summary>
    [Preserve(AllMembers = true)]
    [JsonObject(MemberSerialization.OptIn)]
    public class EventSettings
    {
        /// <summary>
        /// Only this field is bound from JSON. MemoryWarningEnabled has no JsonProperty and no
        /// setter, so under opt-in serialization it keeps its default of false.
        /// </summary>
        private string memoryWarningEvent;

        /// <summary> Initializes a new instance of the <see cref="EventSettings" /> class. </summary>
        [JsonConstructor]
        public EventSettings() { } // constructor for custom serialization

        /// <summary> Gets a value indicating whether [memory warning enabled]. </summary>
        public bool MemoryWarningEnabled { get; }

        /// <summary> Gets the eventtype to notify if the memory reaches a treshold. </summary>
        [JsonProperty("memoryWarningEvent")]
        public string MemoryWarningEvent { set { memoryWarningEvent = value; } }
    }
}
