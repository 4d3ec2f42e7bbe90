using System;
using Plugin.InAppBilling;

using UIKit;
namespace EltaTo.iOS.Managers
{
    /// <summary>
    /// Event data for a purchase event, carrying the product and its purchase record.
    /// </summary>
    public class ProductPurchaseEventArgs : EventArgs
    {
        public InAppBillingProduct Product { get; set; }

        public InAppBillingPurchase Purchase { get; set; }

        /// <summary>
        /// True when the user had bought the product before.
        /// </summary>
        public bool IsRenewed { get; set; }
    }
}
