using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using EltaTo.DataAccessLayer;
using System.Net.Http.Headers;
using System.Runtime.CompilerServices;
using EltaTo.Models;
using EltaTo.Utils;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace EltaTo.Managers
{
    /// <summary>
    /// Single holder of the purchase receipts and the store platform they came from; it restores
    /// them from the database and sends them to the transaction service.
    /// </summary>
    public class TransactionManager
    {
        static readonly Lazy<TransactionManager> _instance = new Lazy<TransactionManager>(() => new TransactionManager());
        public static TransactionManager Current
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _instance.Value;
            }
        }

        bool _isInitialized;

        TransactionReceipt.OSType? _operatingSystem;
        List<TransactionReceipt> _receipts;

        /// <summary>
        /// Raised through OnRestored once Restore has loaded the receipts.
        /// </summary>
        public event EventHandler Restored;

        /// <summary>
        /// Public so the code that restores receipts can announce it; copies the handler before
        /// invoking, so unsubscribing during the call is harmless.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void OnRestored(EventArgs e)
        {
            Restored?.Invoke(this, e);
        }

        public bool IsInitialized
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _isInitialized;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                _isInitialized = value;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        TransactionManager()
        {

        }

        public TransactionReceipt.OSType? OperatingSystem
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _operatingSystem;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                _operatingSystem = value;
            }
        }

        /// <summary>
        /// Keeps the caller's list instance rather than a copy, so later changes to that list show
        /// here.
        /// </summary>
        public List<TransactionReceipt> Receipts
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _receipts;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                _receipts = value;
            }
        }

        /// <summary>
        /// Loads the user's receipts from the database and announces it.
        /// </summary>
        public async Task Restore(string userGuid)
        {
            Receipts = (await TransactionReceiptRepository.Current.GetByUser(userGuid).ConfigureAwait(false)).ToList();
            IsInitialized = true;
            OnRestored(EventArgs.Empty);
        }

        /// <summary>
        /// Sends the receipts that the service has not saved yet and records its answer on each:
        /// valid and duplicate ones count as saved, invalid ones as checked and not valid. Gives
        /// the number that the service saved.
        /// </summary>
        public async Task<int> SendTransactions()
        {
            var setting = ConfigurationManager.Current.Config?.Api?.Transaction;
            var pending = (_receipts ?? new List<TransactionReceipt>()).Where(r => !r.IsSaved).ToList();
            if (setting == null || pending.Count == 0)
                return 0;

            var body = new JObject
            {
                [setting.TransactionsParameter] = JArray.FromObject(pending),
                [setting.OSParameter] = _operatingSystem?.ToString()
            };
            var result = await WebApi.Transaction.Current(body.ToString()).ConfigureAwait(false);
            var mapping = setting.Mapping;
            var valid = result.Get<JArray>(mapping.TransactionsValid)?.Values<string>().ToList() ?? new List<string>();
            var invalid = result.Get<JArray>(mapping.TransactionsInvalid)?.Values<string>().ToList() ?? new List<string>();
            var duplicates = result.Get<JArray>(mapping.Duplicates)?.Values<string>().ToList() ?? new List<string>();

            foreach (var receipt in pending)
            {
                var transactionId = receipt.TransactionId ?? string.Empty;
                if (valid.Contains(transactionId) || duplicates.Contains(transactionId))
                {
                    receipt.IsSaved = receipt.IsValidated = true;
                    receipt.IsValid = true;
                }
                else if (invalid.Contains(transactionId))
                {
                    receipt.IsValidated = true;
                    receipt.IsValid = false;
                }
                await receipt.UpdateSelfAsync().ConfigureAwait(false);
            }
            return result.SafeGetValue<int>(mapping.TransactionsSaved);
        }

    }
    
}
