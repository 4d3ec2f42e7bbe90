using System.Collections.Generic;
using EltaTo.HelperMethods;

namespace EltaTo.iOS
{
    public partial class SettingsViewController
    {
        /// <summary>
        /// The choices that the upgrade popup offers for a plan: with the discount card first,
        /// then without.
        /// </summary>
        public static List<string> GetSubscriptionOptions(string productId)
        {
            string name = StoreKitHelper.GetProductName(productId) ?? "This plan";
            return new List<string> { name + " with the Discount Card", name };
        }
    }
}
