using System;
using System.Collections.Generic;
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
    /// Single holder of the purchase receipts and the store platform they came from; all state is
    /// write-only from outside.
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
        /// Raised only when OnRestored is called; nothing in this class calls it.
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
            set
            {
                _receipts = value;
            }
        }

    }
    
}
