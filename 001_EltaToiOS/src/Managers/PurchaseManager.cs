using Plugin.InAppBilling;
using EltaTo.Managers;
using ServerConnection;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using EltaTo.Models;
using EltaTo.DataAccessLayer;
using Microsoft.AppCenter.Crashes;

namespace EltaTo.iOS.Managers
{
    /// <summary>
    /// Lazily created process-wide singleton that fetches store products in the background and
    /// raises billing outcome events to subscribers.
    /// </summary>
    public class PurchaseManager : IDisposable
    {
        public const string PURCHASE_MANAGER_VERSION = "1";

        public enum PurchaseManagerProcessState
        {
            PMStateIdle,
            PMStateRestorePurchasesSucceeded,
            PMStateRestorePurchasesFailed,
            PMStateSubscribingToProduct,
            PMStateSubscribeToProductSucceeded,
            PMStateSubscribeToProductFailed
        }

        static PurchaseManager _purchaseManager;
        static PurchaseManagerProcessState _purchaseManagerState;
        static string _previousPurchaseManagerState;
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
                await KeepRestoredReceipts();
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
            get => allProducts;
            set => allProducts = value;
        }

        public List<InAppBillingPurchase> PurchasedProducts
        {
            get => purchasedProducts;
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
        /// True once the store has answered with every product that was asked for.
        /// </summary>
        public static bool AllProductDataFetched => Current.hasReceivedProducts && Current.allProducts?.Count == Enum.GetNames(typeof(ItemType)).Length;

        /// <summary>
        /// The listed products that the user has not bought.
        /// </summary>
        public static List<InAppBillingProduct> ProductsEligibleForOffers => Current.allProducts?.Where(p => Current.purchasedProducts?.Any(b => b.ProductId == p.ProductId) != true).ToList();

        public static PurchaseManagerProcessState PurchaseManagerState
        {
            get => _purchaseManagerState;
            set
            {
                _previousPurchaseManagerState = _purchaseManagerState.ToString();
                _purchaseManagerState = value;
            }
        }

        /// <summary>
        /// Purchases in the store's history that have no receipt here yet.
        /// </summary>
        public static List<InAppBillingPurchase> ProductsToRestore { get; private set; } = new List<InAppBillingPurchase>();

        /// <summary>
        /// Receipts that the server has not answered for yet.
        /// </summary>
        public static List<TransactionReceipt> ProductsToServer => TransactionManager.Current.Receipts?.Where(r => !r.IsValidated).ToList() ?? new List<TransactionReceipt>();

        public static bool MustSyncReceipts { get; set; }

        public string PreviousPurchaseManagerState => _previousPurchaseManagerState;

        /// <summary>
        /// True when the last purchase does not renew by itself.
        /// </summary>
        public bool UnSubscribed { get; private set; }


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
            SetPurchasedProductsFromTransactions();
        }

        /// <summary>
        /// Asks the store to restore the purchases; InAppProductRestored tells when they are kept.
        /// </summary>
        public void RestoreFromTransactions()
        {
            InAppBillingManager.Current.TransactionRestored -= TransactionRestored;
            InAppBillingManager.Current.TransactionRestored += TransactionRestored;
            InAppBillingManager.Current.RestoreTransactions();
        }

        /// <summary>
        /// Tells a new subscriber of products already received; otherwise the query started by
        /// the constructor tells it.
        /// </summary>
        public void InitialisePurchaseManager()
        {
            if (hasReceivedProducts)
                OnReceivedValidProducts(EventArgs.Empty);
        }

        /// <summary>
        /// Buys a product: a completed purchase is kept as a receipt and raises ProductPurchased;
        /// one that does not complete raises PurchaseFailed.
        /// </summary>
        public async Task Purchase(string productId)
        {
            bool isRenewed = TransactionManager.Current.Receipts?.Any(r => r.ProductId == productId) == true;
            PurchaseManagerState = PurchaseManagerProcessState.PMStateSubscribingToProduct;
            InAppBillingPurchase purchase = null;
            try
            {
                purchase = await InAppBillingManager.Current.PurchaseAsync(productId);
            }
            catch (InAppBillingPurchaseException e) when (e.PurchaseError == PurchaseError.UserCancelled)
            {
                OnPurchaseUserCanceled(EventArgs.Empty);
                return;
            }
            catch (Exception e)
            {
                LogManager.Current.Log("Purchase of " + productId + " failed: " + e.Message, true);
            }

            if (purchase == null)
            {
                PurchaseManagerState = PurchaseManagerProcessState.PMStateSubscribeToProductFailed;
                OnPurchaseFailed(EventArgs.Empty);
            }
            else if (purchase.State == PurchaseState.Deferred)
            {
                OnPurchaseDeferred(EventArgs.Empty);
            }
            else
            {
                UnSubscribed = !purchase.AutoRenewing;
                (purchasedProducts ??= new List<InAppBillingPurchase>()).Add(purchase);
                await KeepReceipt(purchase);
                PurchaseManagerState = PurchaseManagerProcessState.PMStateSubscribeToProductSucceeded;
                OnProductPurchased(new ProductPurchaseEventArgs { Product = allProducts?.FirstOrDefault(p => p.ProductId == productId), Purchase = purchase, IsRenewed = isRenewed });
            }
        }

        /// <summary>
        /// Keeps the receipt of a completed purchase and hands the user's receipts to the
        /// TransactionManager; a receipt that has not expired makes the app ad free until it does
        /// and schedules its renewal reminder.
        /// </summary>
        async Task KeepReceipt(InAppBillingPurchase purchase)
        {
            var product = allProducts?.FirstOrDefault(p => p.ProductId == purchase.ProductId);
            var receipt = await TransactionReceiptRepository.Current.Save(new TransactionReceipt
            {
                ReceiptId = purchase.PurchaseToken,
                TransactionId = purchase.Id,
                UserGuid = Settings.Current.UserGuid,
                ProductId = purchase.ProductId,
                Price = (product?.MicrosPrice ?? 0) / 1000000m,
                FormattedPrice = product?.LocalizedPrice,
                Description = product?.Description,
                PurchaseDate = purchase.TransactionDateUtc,
                // The five-year plan runs five years, the others one.
                ExpirationDate = purchase.TransactionDateUtc.ToLocalTime().AddYears(purchase.ProductId.Contains("five_years") ? 5 : 1),
                PurchaseType = purchase.AutoRenewing ? TransactionReceipt.TransactionType.SubscriptionAutoRenewable : TransactionReceipt.TransactionType.SubscriptionNonRenewable
            });
            TransactionManager.Current.OperatingSystem = TransactionReceipt.OSType.iOS;
            await TransactionManager.Current.Restore(Settings.Current.UserGuid);

            if (receipt.ExpirationDate > DateTime.Now)
            {
                Settings.Current.IsAdFree = true;
                Settings.Current.AdFreeExpiration = receipt.ExpirationDate;
                Settings.Current.AdFreeProductId = receipt.ProductId;
                NotificationManager.Current.Service.CreateLocalNotification(receipt);
            }
        }

        /// <summary>
        /// Keeps a receipt for each purchase in the history that has none, then tells the
        /// subscribers whether the restore found any purchase.
        /// </summary>
        async Task KeepRestoredReceipts()
        {
            var kept = (await TransactionReceiptRepository.Current.GetByUser(Settings.Current.UserGuid)).Select(r => r.TransactionId).ToList();
            ProductsToRestore = purchasedProducts.Where(p => !kept.Contains(p.Id)).ToList();
            while (ProductsToRestore.Count > 0)
            {
                await KeepReceipt(ProductsToRestore[0]);
                ProductsToRestore.RemoveAt(0);
            }
            PurchaseManagerState = purchasedProducts.Count > 0 ? PurchaseManagerProcessState.PMStateRestorePurchasesSucceeded : PurchaseManagerProcessState.PMStateRestorePurchasesFailed;
            OnInAppProductRestored(EventArgs.Empty);
        }

        /// <summary>
        /// True when the app is not ad free, or its subscription has run out.
        /// </summary>
        public bool HasAccountExpired()
        {
            return !Settings.Current.IsAdFree || Settings.Current.AdFreeExpiration < DateTime.Now;
        }

        /// <summary>
        /// Sends the report to crash reporting under the error's name.
        /// </summary>
        public void PopulateCustomReport(CrashReportModel report, string errorName)
        {
            Crashes.TrackError(new Exception(errorName), typeof(CrashReportModel).GetProperties().ToDictionary(p => p.Name, p => (string)p.GetValue(report)));
        }

        /// <summary>
        /// Uploads the receipts that the server has not saved, in the background.
        /// </summary>
        public void SyncReceiptsWithServer()
        {
            Task.Run(async () =>
            {
                try
                {
                    await TransactionManager.Current.SendTransactions();
                }
                catch (Exception e)
                {
                    LogManager.Current.Log("Sending receipts failed: " + e.Message, true);
                }
            });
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
