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
        public InAppBillingProduct Product
        {
            set { }
        }

        public InAppBillingPurchase Purchase
        {
            set { }
        }
    }
}
