/*
 * Lists each product in ProdOffers as a name-and-price label in a modal titled Offers or Upgrade
 * by IsOffer, with a Close button; set both before the view loads, since ViewDidLoad reads them.
 */
using System.Collections.Generic;
using CoreGraphics;
using Plugin.InAppBilling;
using UIKit;

namespace EltaTo.iOS
{
    /// <summary>
    /// Lists the products on offer while a purchase waits for approval.
    /// </summary>
    public class UpgradeModalViewController : UIViewController
    {
        public List<InAppBillingProduct> ProdOffers { get; set; }

        public bool IsOffer { get; set; }

        public override void ViewDidLoad()
        {
            base.ViewDidLoad();
            Title = IsOffer ? "Offers" : "Upgrade";
            NavigationItem.LeftBarButtonItem = new UIBarButtonItem("Close", UIBarButtonItemStyle.Plain, (sender, e) => DismissViewController(true, null));

            int top = 80;
            // A null ProdOffers lists nothing; labels start at y 80 and step 30, so the third sits
            // at 140.
            foreach (var product in ProdOffers ?? new List<InAppBillingProduct>())
            {
                View.AddSubview(new UILabel(new CGRect(15, top, View.Bounds.Width - 30, 21)) { Text = $"{product.Name} {product.LocalizedPrice}" });
                top += 30;
            }
        }
    }
}
