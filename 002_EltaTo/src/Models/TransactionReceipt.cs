/*
 * Describes one in-app purchase receipt that is stored as a SQLite row and serialized to JSON,
 * each property carrying an explicit lower camel-case JSON name. Besides store identifiers, user
 * links and price details, it keeps three status flags: IsSaved, IsValidated and the nullable
 * IsValid. Indexes on transaction, product, expiry, purchase type and the flags speed up queries
 * that filter on them. Like ConfigurationArchive, it updates or deletes itself by passing itself
 * or its Id to the shared database object.
 */
using System;
using System.Threading.Tasks;

using SQLite;
using Newtonsoft.Json;

using EltaTo.Interfaces;

namespace EltaTo.Models
{
    [Preserve(AllMembers = true)]
    public class TransactionReceipt : IBusinessEntity
    {
        /// <summary>
        /// Numbering starts at 1, so an enum field left at its default of 0 matches none of the
        /// named members.
        /// </summary>
        public enum OSType
        {
            Android = 1,
            iOS,
            Windows
        }

        /// <summary>
        /// Also starts at 1, so a receipt whose PurchaseType was never set holds 0, which is not
        /// Unknown.
        /// </summary>
        public enum TransactionType
        {
            Unknown = 1,
            NonConsumable,
            Consumable,
            SubscriptionAutoRenewable,
            SubscriptionNonRenewable,
            SubscriptionFree,
        }

        int id;
        /// <summary>
        /// SQLite assigns the key on insert, and the same value is written to JSON under id.
        /// </summary>
        [PrimaryKey, AutoIncrement, JsonProperty(PropertyName = "id")]
        public int Id
        {
            get
            {
                return id;
            }
            set
            {
                id = value;
            }
        }

        string receiptId;
        [JsonProperty(PropertyName = "receiptId")]
        public string ReceiptId
        {
            get
            {
                return receiptId;
            }
            set
            {
                receiptId = value;
            }
        }

        string transactionId;
        [Indexed, JsonProperty(PropertyName = "transactionId")]
        public string TransactionId
        {
            get
            {
                return transactionId;
            }
            set
            {
                transactionId = value;
            }
        }

        /// <summary>
        /// Nullable, so a receipt can be stored with no numeric user; UserGuid is a separate string
        /// field and nothing here ties the two together.
        /// </summary>
        int? userId;
        [JsonProperty(PropertyName = "userId")]
        public int? UserId
        {
            get
            {
                return userId;
            }
            set
            {
                userId = value;
            }
        }

        string userGuid;
        [JsonProperty(PropertyName = "userGuid")]
        public string UserGuid
        {
            get
            {
                return userGuid;
            }
            set
            {
                userGuid = value;
            }
        } 

        string productId;
        [Indexed, JsonProperty(PropertyName = "productId")]
        public string ProductId
        {
            get
            {
                return productId;
            }
            set
            {
                productId = value;
            }
        }

        /// <summary>
        /// Numeric price kept beside FormattedPrice, a display string; the class does not derive
        /// one from the other.
        /// </summary>
        [JsonProperty(PropertyName = "price")]
        public decimal Price { get; set; }

        string formattedPrice;
        [JsonProperty(PropertyName = "formattedPrice")]
        public string FormattedPrice
        {
            get
            {
                return formattedPrice;
            }
            set
            {
                formattedPrice = value;
            }
        }

        string description;
        [JsonProperty(PropertyName = "description")]
        public string Description
        {
            get
            {
                return description;
            }
            set
            {
                description = value;
            }
        }

        [JsonProperty(PropertyName = "purchaseDate")]
        public DateTime PurchaseDate { get; set; }

        /// <summary>
        /// Not nullable, so a receipt never given an expiry holds DateTime.MinValue, the type's
        /// default, and that value is what gets indexed.
        /// </summary>
        [Indexed, JsonProperty(PropertyName = "expirationDate")]
        public DateTime ExpirationDate { get; set; }

        TransactionType purchaseType;
        [Indexed, JsonProperty(PropertyName = "purchaseType")]
        public TransactionType PurchaseType
        {
            get
            {
                return purchaseType;
            }
            set
            {
                purchaseType = value;
            }
        }

        /// <summary>
        /// Kept as plain strings; nothing in this class reads or verifies their contents.
        /// </summary>
        string purchaseData;
        [JsonProperty(PropertyName = "purchaseData")]
        public string PurchaseData
        {
            get
            {
                return purchaseData;
            }
            set
            {
                purchaseData = value;
            }
        }

        string purchaseSignature;
        [JsonProperty(PropertyName = "purchaseSignature")]
        public string PurchaseSignature
        {
            get
            {
                return purchaseSignature;
            }
            set
            {
                purchaseSignature = value;
            }
        }

        bool isSaved;
        [Indexed, JsonProperty(PropertyName = "isSaved")]
        public bool IsSaved
        {
            get
            {
                return isSaved;
            }
            set
            {
                isSaved = value;
            }
        }

        bool isValidated;
        [Indexed, JsonProperty(PropertyName = "isValidated")]
        public bool IsValidated
        {
            get
            {
                return isValidated;
            }
            set
            {
                isValidated = value;
            }
        }

        /// <summary>
        /// Nullable, so it holds three states: true, false, or null when no result has been
        /// recorded.
        /// </summary>
        bool? isValid;
        [Indexed, JsonProperty(PropertyName = "isValid")]
        public bool? IsValid
        {
            get
            {
                return isValid;
            }
            set
            {
                isValid = value;
            }
        }

        /// <summary>
        /// The product the receipt is for, as reminders name it.
        /// </summary>
        [Ignore, JsonIgnore]
        public string Value => ProductId;

        /// <summary>
        /// Passes the whole object to the database update and returns the integer that call gives
        /// back; ConfigureAwait(false) lets the continuation run off the caller's synchronization
        /// context.
        /// </summary>
        public async Task<int> UpdateSelfAsync()
        {
            return await Database.PolledDb.UpdateTransactionReceiptAsync(this).ConfigureAwait(false);
        }

        /// <summary>
        /// Deletes by Id only, so no other field affects which row is removed.
        /// </summary>
        public async Task<int> RemoveSelfAsync()
        {
            return await Database.PolledDb.RemoveTransactionReceiptWithIDAsync(this.Id).ConfigureAwait(false);
        }
    }
}
