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
        /// Only this field is bound from JSON; MemoryWarningEnabled follows from it.
        /// </summary>
        private string memoryWarningEvent;

        /// <summary> Initializes a new instance of the <see cref="EventSettings" /> class. </summary>
        [JsonConstructor]
        public EventSettings() { } // constructor for custom serialization

        /// <summary> Gets a value indicating whether [memory warning enabled]. </summary>
        public bool MemoryWarningEnabled => !string.IsNullOrEmpty(memoryWarningEvent);

        /// <summary> Gets the eventtype to notify if the memory reaches a treshold. </summary>
        [JsonProperty("memoryWarningEvent")]
        public string MemoryWarningEvent { get { return memoryWarningEvent; } set { memoryWarningEvent = value; } }
    }
}
