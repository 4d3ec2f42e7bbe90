using Newtonsoft.Json;
using Xamarin.Essentials;

namespace EltaTo.Models
{
    /// <summary>
    /// Details the settings related to performing the transaction upload API call.
    /// </summary>
    [Preserve(AllMembers = true)]
    [JsonObject(MemberSerialization.OptIn)]
    public class ApiTransactionSetting
    {
        /// <summary>
        /// Each parameter field holds the name a value is sent under, not the value itself. A key
        /// missing from the settings file leaves its field null.
        /// </summary>
        private string url;
        private string transactionsParameter;
        private string osParameter;
        /// <summary>
        /// Bound from the JSON key "resultApiMapping", not "apiMapping". A settings file using the
        /// property name or the field name leaves this null.
        /// </summary>
        private ResultApiMapping apiMapping;

        /// <summary> Initializes a new instance of the <see cref="ApiTransactionSetting" /> class. </summary>
        [JsonConstructor]
        public ApiTransactionSetting() { } // constructor for custom serialization

        /// <summary> Gets the entry point for sending transactions to the Json Api. </summary>
        [JsonProperty("url")]
        public string Url { get { return url; } set { url = value; } }

        /// <summary> Gets the parameter that stores the transaction sent in the body. </summary>
        [JsonProperty("transactionsParameter")]
        public string TransactionsParameter { get { return transactionsParameter; } set { transactionsParameter = value; } }

        /// <summary> Gets the parameter indicates the Operation System on the device. </summary>
        [JsonProperty("osParameter")]
        public string OSParameter { get { return osParameter; } set { osParameter = value; } }

        /// <summary> Gets the result API mapping. </summary>
        [JsonProperty("resultApiMapping")]
        public ResultApiMapping Mapping { get { return apiMapping; } set { apiMapping = value; } }
    }
}
