using Newtonsoft.Json;
using Xamarin.Essentials;

namespace EltaTo.Models
{
    /// <summary>
    /// Stores settings to interact with api in order to perform user tasks such as: Get, Update or Create.
    /// </summary>
    [Preserve(AllMembers = true)]
    [JsonObject(MemberSerialization.OptIn)]
    public class ApiUserSetting
    {
        /// <summary>
        /// Most fields are key names under which user metadata is stored, not the metadata itself.
        /// Token and platform are bound from keys ending in "ValueMap", unlike their property
        /// names.
        /// </summary>
        private string notificationToken;
        private string notificationPlatform;
        /// <summary>
        /// Url is the only field here holding an address. It is used for get, update and create
        /// alike.
        /// </summary>
        private string url;
        private string userIdValueMap;
        private string userGuidValueMap;
        /// <summary>
        /// Bound from "transactions" with no "ValueMap" suffix, unlike the id and guid keys.
        /// </summary>
        private string transactions;

        /// <summary> Initializes a new instance of the <see cref="ApiUserSetting" /> class. </summary>
        [JsonConstructor]
        public ApiUserSetting() { } // constructor for custom serialization

        /// <summary> Gets the map key name to store the Notification token metadata for the user. </summary>
        [JsonProperty("notificationTokenValueMap")]
        public string NotificationToken { get { return notificationToken; } set { notificationToken = value; } }

        /// <summary> Gets the map key name to store the notification platform for the user. </summary>
        [JsonProperty("notificationPlatformValueMap")]
        public string NotificationPlatform { get { return notificationPlatform; } set { notificationPlatform = value; } }

        /// <summary> Gets the base URL to get or update user settings to the configured galmerex redcap system. </summary>
        [JsonProperty("url")]
        public string Url { get { return url; } set { url = value; } }

        /// <summary> Gets the map key name to store the User ID metadata for the user. </summary>
        [JsonProperty("userIdValueMap")]
        public string UserIdValueMap { get { return userIdValueMap; } set { userIdValueMap = value; } }

        /// <summary> Gets the map key name to store the User GUID metadata for the user. </summary>
        [JsonProperty("userGuidValueMap")]
        public string UserGuidValueMap { get { return userGuidValueMap; } set { userGuidValueMap = value; } }

        /// <summary> Gets the map key name to store the transactions metadata for the user. </summary>
        [JsonProperty("transactions")]
        public string Transactions { get { return transactions; } set { transactions = value; } }
    }
}
