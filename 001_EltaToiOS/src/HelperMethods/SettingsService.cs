using System.Linq;
using EltaTo.iOS.Managers;

namespace EltaTo.HelperMethods
{
    /// <summary>
    /// The user's subscription as the upgrade screen asks for it.
    /// </summary>
    public class SettingsService
    {
        public static SettingsService Current { get; } = new SettingsService();

        public SettingsService Settings => this;

        /// <summary>
        /// The product id of the plan that makes the app ad free.
        /// </summary>
        public string SubscriptionState => EltaTo.Settings.Current.AdFreeProductId;

        public bool HasPromoKeyMonthlySubs => HasBought(ProductIds.MONTHLY);

        public bool HasPromoKeyMonthlyDiscountSubs => HasBought(ProductIds.MONTHLY_DISCOUNTCARD);

        static bool HasBought(string productId)
        {
            return PurchaseManager.Current.PurchasedProducts?.Any(p => p.ProductId == productId) == true;
        }
    }
}
