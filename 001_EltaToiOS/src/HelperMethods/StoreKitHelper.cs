using System.Linq;
using System.Threading.Tasks;
using EltaTo.iOS.Managers;

namespace EltaTo.HelperMethods
{
    /// <summary>
    /// The upgrade screen's questions to the store, answered through the PurchaseManager.
    /// </summary>
    public static class StoreKitHelper
    {
        public static string GetProductName(string productId)
        {
            return PurchaseManager.Current.AllProducts?.FirstOrDefault(p => p.ProductId == productId)?.Name;
        }

        /// <summary>
        /// The user may buy a product that the store sells, unless it is the plan already running.
        /// </summary>
        public static Task<bool> HasSufficientPermissionForProductID(string productId)
        {
            bool isSold = PurchaseManager.Current.AllProducts?.Any(p => p.ProductId == productId) == true;
            bool isRunning = Settings.Current.IsAdFree && Settings.Current.AdFreeProductId == productId;
            return Task.FromResult(isSold && !isRunning);
        }

        public static Task Purchase(string productId)
        {
            return PurchaseManager.Current.Purchase(productId);
        }

        /// <summary>
        /// The store charges nothing for a companion plan, so it is bought as any other.
        /// </summary>
        public static Task PurchaseFree(string productId)
        {
            return PurchaseManager.Current.Purchase(productId);
        }
    }
}
