using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Plugin.InAppBilling;

namespace EltaTo.iOS.Managers
{
    /// <summary>
    /// The store's billing, for the app's subscriptions.
    /// </summary>
    public class InAppBillingManager
    {
        public static InAppBillingManager Current { get; } = new InAppBillingManager();

        /// <summary>
        /// Raised when the store has restored the purchases.
        /// </summary>
        public event EventHandler TransactionRestored;

        public Task<IEnumerable<InAppBillingProduct>> GetProductInfoAsync(string[] productIds)
        {
            return CrossInAppBilling.Current.GetProductInfoAsync(Plugin.InAppBilling.ItemType.Subscription, productIds);
        }

        /// <summary>
        /// The purchases of these products that the store has on record.
        /// </summary>
        public async Task<IEnumerable<InAppBillingPurchase>> GetInAppHistoryAsync(string[] productIds)
        {
            var purchases = await CrossInAppBilling.Current.GetPurchasesAsync(Plugin.InAppBilling.ItemType.Subscription);
            return purchases.Where(p => productIds.Contains(p.ProductId));
        }

        /// <summary>
        /// Null when the purchase did not complete.
        /// </summary>
        public Task<InAppBillingPurchase> PurchaseAsync(string productId)
        {
            return CrossInAppBilling.Current.PurchaseAsync(productId, Plugin.InAppBilling.ItemType.Subscription);
        }

        /// <summary>
        /// The store restores by handing out its history, so the purchases count as restored at once.
        /// </summary>
        public void RestoreTransactions()
        {
            TransactionRestored?.Invoke(this, EventArgs.Empty);
        }
    }
}
