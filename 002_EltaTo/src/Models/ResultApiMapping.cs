using Newtonsoft.Json;
using Xamarin.Essentials;

namespace EltaTo.Models
{
    /// <summary>
    /// Identifies a set of settings to lookup a response in order to receive a JSON response.
    /// </summary>
    [Preserve(AllMembers = true)]
    [JsonObject(MemberSerialization.OptIn)]
    public class ResultApiMapping
    {
        /// <summary>
        /// Each field holds a key name to look up in the upload result, not a count or an array.
        /// TransactionsSaved names a count, while the valid, invalid and duplicates keys name
        /// arrays.
        /// </summary>
        private string transactionsSaved;
        private string transactionsValid;
        private string transactionsInvalid;
        /// <summary>
        /// Null when the settings file omits "transactionId", in which case no key is available to
        /// read the id from the result.
        /// </summary>
        private string transactionId;
        private string duplicates;

        /// <summary> Initializes a new instance of the <see cref="ResultApiMapping" /> class. </summary>
        [JsonConstructor]
        public ResultApiMapping() { } // constructor for custom serialization

        /// <summary> Gets the key name in the result JSON to check for the count of transactions saved. </summary>
        [JsonProperty("transactionsSaved")]
        public string TransactionsSaved { get { return transactionsSaved; } set { transactionsSaved = value; } }

        /// <summary> Gets the key name in the result JSON to check for the array of transactions valid. </summary>
        [JsonProperty("transactionsValid")]
        public string TransactionsValid { get { return transactionsValid; } set { transactionsValid = value; } }

        /// <summary> Gets the key name in the result JSON to check for the array of transactions invalid. </summary>
        [JsonProperty("transactionsInvalid")]
        public string TransactionsInvalid { get { return transactionsInvalid; } set { transactionsInvalid = value; } }

        /// <summary> Gets the key name in the result JSON to check for the transaction id. </summary>
        [JsonProperty("transactionId")]
        public string TransactionId { get { return transactionId; } set { transactionId = value; } }

        /// <summary> Gets the key name in the result JSON to check for the array of transactions duplicates. </summary>
        [JsonProperty("duplicates")]
        public string Duplicates { get { return duplicates; } set { duplicates = value; } }
    }
}
