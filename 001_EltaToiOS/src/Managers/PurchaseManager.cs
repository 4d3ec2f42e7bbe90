using Plugin.InAppBilling;
using EltaTo.Managers;
using ServerConnection;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using EltaTo.Models;

namespace EltaTo.iOS.Managers
{
    /// <summary>
    /// Lazily created process-wide singleton that fetches store products in the background and
    /// raises billing outcome events to subscribers.
    /// </summary>
    public class PurchaseManager : IDisposable
    {
        static PurchaseManager _purchaseManager;
        // Store a list of the products that are available
        List<InAppBillingProduct> _availableProducts;
        bool hasReceivedProducts;
        bool hasReceivedPurchases;
        List<InAppBillingProduct> allProducts;
        List<InAppBillingPurchase> purchasedProducts;

        public static PurchaseManager Current
        {
            get
            {
                // The null check is not locked, so two threads reaching it together can each build
                // an instance and each start its own product request.
                if (_purchaseManager == null)
                    _purchaseManager = new PurchaseManager();
                return _purchaseManager;
            }
        }

        /// <summary>
        /// Private so that Current is the only way to obtain an instance.
        /// </summary>
        private PurchaseManager()
        {
            // Ask the billing system for available products
            try
            {
                RestoreFromTransactions();

                // The product query runs on a pool thread, so the constructor returns before
                // AllProducts is filled and ReceivedValidProducts fires on that thread, not the UI
                // thread.
                Task.Run(async () =>
                {
                    // Every ItemType name is requested as a product id, so adding a member to
                    // ItemType adds it to the store query.
                    var products = await InAppBillingManager.Current.GetProductInfoAsync(Enum.GetNames(typeof(ItemType)));

                    System.Diagnostics.Debug.WriteLine("... Received available products = " + products.Count().ToString());
                    this.AllProducts = new List<InAppBillingProduct>(products);
                    this.HasReceivedProducts = true;
                    OnReceivedValidProducts(EventArgs.Empty);
                });

                // Always logs false here, since only SetPurchasedProductsFromTransactions sets
                // hasReceivedPurchases.
                System.Diagnostics.Debug.WriteLine("...Really Should be set1 = " + hasReceivedPurchases.ToString());

            }
            catch (Exception e)
            {
                // Only failures from synchronous code land here; an exception inside the Task.Run
                // lambda is held by the unobserved task and never reaches this handler, so
                // PurchaseFailed is not raised for a failed product query.
                System.Diagnostics.Debug.WriteLine("has Received product" + e.Message);
                Console.WriteLine("has Received product" + e.Message);
                OnPurchaseFailed(EventArgs.Empty);
            }

        }

        /// <summary>
        /// Starts a background history query and returns at once; subscribers learn of the result
        /// through ReceivedValidPurchases.
        /// </summary>
        public void SetPurchasedProductsFromTransactions()
        {
            Task.Run(async () =>
            {
                // Purchase history is queried with the same ItemType names used for the product
                // query.
                var products = await InAppBillingManager.Current.GetInAppHistoryAsync(Enum.GetNames(typeof(ItemType)));
                // The list is replaced as a whole, never merged, so each call discards purchases
                // from the previous one.
                this.PurchasedProducts = new List<InAppBillingPurchase>(products);
                this.HasReceivedPurchases = true;
                OnReceivedValidPurchasedProducts(EventArgs.Empty);
            });

            foreach (string id in SubscriptionProductIds)
                System.Diagnostics.Debug.WriteLine("Validating subscription " + id + " to set expiration" );

            string[] productIDs = { "subscription_one_year", "subscription_one_year_2021", "subscription_five_years_2021" };

            foreach (string id in productIDs)
                System.Diagnostics.Debug.WriteLine("Validating subscription " + id  + " 2 to set expiration");

        }

        /// <summary>
        /// A new array is built on each get; the three ids are read by position, so
        /// ItemType.Subscriptions must hold at least three entries or this throws.
        /// </summary>
        public string[] SubscriptionProductIds
        {
            get
            {
                return new string[]
                {
                    ItemType.Subscriptions[0].ToString(), // Annual Subscription
                    ItemType.Subscriptions[1].ToString(), // July 2021 Annual Subscription
                    ItemType.Subscriptions[2].ToString()  // July 2021 Five Year Subscription
                };
            }
        }

        /// <summary>
        /// Write-only; the flag is read only by the debug output in OnReceivedValidProducts.
        /// </summary>
        public bool HasReceivedProducts
        {
            set
            {
                hasReceivedProducts = value;
            }
        }

        public bool HasReceivedPurchases
        {
            set
            {
                hasReceivedPurchases = value;
            }
        }

        /// <summary>
        /// Write-only pass-through that stores the id in InstalledIOSOptions rather than on this
        /// manager.
        /// </summary>
        public static Guid UniqueUserTransactionID
        {
            set
            {
                InstalledIOSOptions.UserUniqueTransactionId = value;
            }
        }

        public List<InAppBillingProduct> AllProducts
        {
            set => allProducts = value;
        }

        public List<InAppBillingPurchase> PurchasedProducts
        {
            set => purchasedProducts = value;
        }

        /// <summary>
        /// Set the list of the available products
        /// </summary>
        public List<InAppBillingProduct> AvailableProducts
        {
            set => _availableProducts = value;
        }


        /// <summary>
        /// Raised when valid reponse has been returned from the App Store
        /// </summary>
        public event EventHandler ReceivedValidProducts;


        /// <summary>
        /// Raised when valid reponse has been returned from the App Store
        /// </summary>
        public event EventHandler ReceivedValidPurchases;


        /// <summary>
        /// Raised when a product has been purchased
        /// </summary>
        public event EventHandler<ProductPurchaseEventArgs> ProductPurchased;


        /// <summary>
        /// Raised when a purchase has failed
        /// </summary>
        public event EventHandler PurchaseFailed;

        /// <summary>
        /// Raised when a purchase has been deferred
        /// </summary>
        public event EventHandler PurchaseDeferred;

        /// <summary>
        /// Raised when a user canceled the purchase
        /// </summary>
        public event EventHandler PurchaseUserCanceled;

        /// <summary>
        /// Raised when a product has been restored
        /// </summary>
        public event EventHandler InAppProductRestored;

        /// <summary>
        /// Call this when Valid Products have been received
        /// </summary>
        public void OnReceivedValidProducts(EventArgs e)
        {
            // Handlers run synchronously on the caller's thread, which for the constructor's query
            // is a pool thread.
            System.Diagnostics.Debug.WriteLine("Producing On Received Purchase Received Signal a - " + this.hasReceivedProducts.ToString());
            ReceivedValidProducts?.Invoke(this, e);
            System.Diagnostics.Debug.WriteLine("Producing On Received Purchase Received Signal b" + this.hasReceivedProducts.ToString());
        }

        /// <summary>
        /// Call this when Valid purchased Products have been received
        /// </summary>
        public void OnReceivedValidPurchasedProducts(EventArgs e)
        {
            System.Diagnostics.Debug.WriteLine("Producing On Received Purchase Received Signal a - " + this.hasReceivedPurchases.ToString());
            ReceivedValidPurchases?.Invoke(this, e);
            System.Diagnostics.Debug.WriteLine("Producing On Received Purchase Received Signal b" + this.hasReceivedPurchases.ToString());
        }

        /// <summary>
        /// Call this when a purchase has been made
        /// </summary>
        public void OnProductPurchased(ProductPurchaseEventArgs e)
        {
            ProductPurchased?.Invoke(this, e);
        }

        /// <summary>
        /// Purchase failed, call this
        /// </summary>
        public void OnPurchaseFailed(EventArgs e)
        {
            PurchaseFailed?.Invoke(this, e);
        }

        /// <summary>
        /// Purchase deferred, call this
        /// </summary>
        public void OnPurchaseDeferred(EventArgs e)
        {
            PurchaseDeferred?.Invoke(this, e);
        }

        /// <summary>
        /// Purchase user canceled, call this
        /// </summary>
        public void OnPurchaseUserCanceled(EventArgs e)
        {
            PurchaseUserCanceled?.Invoke(this, e);
        }

        /// <summary>
        /// Successfully restored a purchased product
        /// </summary>
        public void OnInAppProductRestored(EventArgs e)
        {
            InAppProductRestored?.Invoke(this, e);
        }

        void TransactionRestored(object sender, EventArgs e)
        {
        }

        public void RestoreFromTransactions()
        {
        }

        #region IDisposable Support
        /// <summary>
        /// Detaches TransactionRestored from InAppBillingManager; removing a handler that was never
        /// attached has no effect.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                InAppBillingManager.Current.TransactionRestored -= TransactionRestored;
            }
        }

        // This code added to correctly implement the disposable pattern.
        public void Dispose()
        {
            // Do not change this code. Put cleanup code in Dispose(bool disposing) above.
            Dispose(true);
        }
        #endregion
    }
}
