/*
 * Lists every product in PurchaseManager.Current.AllProducts for an UpgradeViewController and
 * turns a cell's button tap into a purchase or an offer. UpgradeCell_ButtonCallBack buys at once
 * when the product already has sufficient permission, or for the cleanup id while testing. For a
 * promo-key subscriber it handles the two monthly products, either buying them as a pair or
 * showing the offer; otherwise it shows the offer popup. A choice in the popup sets
 * IsPurchasingMonthlyAfterUpgradeOffer, may store a discount card in UserVariables and pops the
 * controller. After that, a later tap in the promo-key path buys directly.
 */
using System;
using UIKit;
using System.Collections.Generic;
using EltaTo.iOS.Controls;
using EltaTo.Utilities;
using Plugin.InAppBilling;
using EltaTo.HelperMethods;
using EltaTo.Interfaces;
using System.Threading.Tasks;
using EltaTo.iOS.Views;
using EltaTo.iOS.Managers;
using System.Linq;

namespace EltaTo.iOS.Models
{
    public partial class UpgradeSource : UITableViewSource
    {
        #region Variables

        UpgradeViewController _viewController = null;
        float _rowHeight;
        List<UpgradeCell> _buttons = null;

        #endregion

        #region Properties

        /// <summary>
        /// Set once the offer popup has been answered, so the next tap buys at once.
        /// </summary>
        public bool IsPurchasingMonthlyAfterUpgradeOffer { get; set; }

        #endregion

        #region Constructor/Destructor

        public UpgradeSource(UpgradeViewController viewController)
        {
            _viewController = viewController;
        }

        #endregion

        #region Callback Methods

        private async void UpgradeCell_ButtonCallBack(string productID, UIButton button)
        {
            // The cleanup id skips the permission check only when App.IS_TESTING is set.
            bool isTestingCleanup = App.IS_TESTING && productID == "cleanup";
            string productName = StoreKitHelper.GetProductName(productID);

            // Read once, before any await, and compared with PROMOKEY below.
            string _subscriptionState = SettingsService.Current.Settings.SubscriptionState;

            if (await StoreKitHelper.HasSufficientPermissionForProductID(productID) || isTestingCleanup)
            {
                // Not awaited: PurchaseButton_Tapped is async void, so this handler returns before
                // the purchase ends.
                PurchaseButton_Tapped(productID);
            }
            else if (await StoreKitHelper.HasSufficientPermissionForProductID(ProductIds.PROMOKEY) && _subscriptionState == ProductIds.PROMOKEY)
            {
                // Reached when this product lacks permission but PROMOKEY has it and the stored
                // state is PROMOKEY. A product other than the two monthly ids does nothing in this
                // branch.
                if (productID == ProductIds.MONTHLY)
                {
                    if (!SettingsService.Current.Settings.HasPromoKeyMonthlySubs)
                    {
                        // The shown code sets this flag only to true, in the popup handlers. So
                        // once an offer has been answered, later taps here buy straight away.
                        if (IsPurchasingMonthlyAfterUpgradeOffer)
                        {
                            await StoreKitHelper.Purchase(productID);
                        }
                        else
                        {
                            // The popup is 40 points narrower than the view, 300 tall and centered
                            // 50 points above the view's center; e.g. a 375-wide view gives a
                            // 335-wide popup.
                            UpgradePopupView confirmView = UpgradePopupView.Create();
                            confirmView.Frame = new CoreGraphics.CGRect(0, 0, _viewController.View.Bounds.Width - 40, 300);
                            confirmView.Center = new CoreGraphics.CGPoint(_viewController.View.Center.X, _viewController.View.Center.Y - 50);

                            DiscountCardRow discountCardRow = UpgradeViewController_GetDiscountCardRow();

                            confirmView.OnSelectedCard += (int index) =>
                            {
                                IsPurchasingMonthlyAfterUpgradeOffer = true;

                                // Index 0 stores the new card and its title as the user's choice;
                                // any other index clears both.
                                if (index == 0)
                                {
                                    UserVariables.Current.UserSelectDiscountCard = discountCardRow;
                                    UserVariables.Current.DiscountCardOrRx = discountCardRow.Title;
                                }
                                else
                                {
                                    UserVariables.Current.UserSelectDiscountCard = null;
                                    UserVariables.Current.DiscountCardOrRx = string.Empty;
                                }

                                // The plan-updated flag is cleared before the controller is
                                // popped.
                                ProductIds.IsSubscriptionPlanUpdated = false;
                                _viewController.NavigationController.PopViewController(true);
                            };

                            confirmView.Subscriptions = SettingsViewController.GetSubscriptionOptions(productID);
                            await _viewController.AddAlertPopupAsync(confirmView, "upgrade");
                            // This path only shows the offer; nothing is bought until the user
                            // taps again.
                            return;
                        }
                    }
                    else
                    {
                        // A promo-key user who already has the monthly plan buys MONTHLY, then
                        // gets MONTHLY_DISCOUNTCARD through PurchaseFree, in that order.
                        await _viewController.RootView.ShowSpinner("Upgrading plan...", 10);

                        await StoreKitHelper.Purchase(ProductIds.MONTHLY);
                        await StoreKitHelper.PurchaseFree(ProductIds.MONTHLY_DISCOUNTCARD);
                    }
                }
                else if (productID == ProductIds.MONTHLY_DISCOUNTCARD)
                {
                    if (!SettingsService.Current.Settings.HasPromoKeyMonthlyDiscountSubs)
                    {
                        if (IsPurchasingMonthlyAfterUpgradeOffer)
                        {
                            await StoreKitHelper.Purchase(productID);
                        }
                        else
                        {
                            UpgradePopupView confirmView = UpgradePopupView.Create();
                            confirmView.Frame = new CoreGraphics.CGRect(0, 0, _viewController.View.Bounds.Width - 40, 300);
                            confirmView.Center = new CoreGraphics.CGPoint(_viewController.View.Center.X, _viewController.View.Center.Y - 50);

                            // Unlike the monthly offer, this choice only sets the flag and pops.
                            // It stores no card and leaves IsSubscriptionPlanUpdated unchanged.
                            confirmView.OnSelectedCard += (int index) =>
                            {
                                IsPurchasingMonthlyAfterUpgradeOffer = true;

                                _viewController.NavigationController.PopViewController(true);
                            };

                            confirmView.Subscriptions = SettingsViewController.GetSubscriptionOptions(productID);
                            await _viewController.AddAlertPopupAsync(confirmView, "upgrade");
                            return;
                        }
                    }
                    else
                    {
                        // The reverse pair: the discount-card product is bought and the plain
                        // monthly one is added free.
                        await _viewController.RootView.ShowSpinner("Upgrading plan...", 10);

                        await StoreKitHelper.Purchase(ProductIds.MONTHLY_DISCOUNTCARD);
                        await StoreKitHelper.PurchaseFree(ProductIds.MONTHLY);
                    }
                }
            }
            else
            {
                // Reached when this product has no permission and the promo-key path does not
                // apply.
                UpgradePopupView confirmView;
                confirmView = UpgradePopupView.Create();
                confirmView.Frame = new CoreGraphics.CGRect(0, 0, _viewController.View.Bounds.Width - 40, 300);

                // The frame is set before this 50 ms pause and the center after it.
                await Task.Delay(50);

                confirmView.Center = new CoreGraphics.CGPoint(_viewController.View.Center.X, _viewController.View.Center.Y - 50);

                // Only the annual discount-card offer gets a choice handler. Popups for other
                // products here never set the flag or pop the controller.
                if (!string.IsNullOrEmpty(productID) && productID.Equals(ProductIds.ANNUAL_DISCOUNTCARD))
                {
                    DiscountCardRow discountCardRow = UpgradeViewController_GetDiscountCardRow();

                    confirmView.OnSelectedCard += (int index) =>
                    {
                        IsPurchasingMonthlyAfterUpgradeOffer = true;

                        if (index == 0)
                        {
                            UserVariables.Current.UserSelectDiscountCard = discountCardRow;
                            UserVariables.Current.DiscountCardOrRx = discountCardRow.Title;
                        }
                        else
                        {
                            UserVariables.Current.UserSelectDiscountCard = null;
                            UserVariables.Current.DiscountCardOrRx = string.Empty;
                        }

                        ProductIds.IsSubscriptionPlanUpdated = false;
                        _viewController.NavigationController.PopViewController(true);
                    };
                }
                // The popup lists the options that SettingsViewController gives for this product
                // id.
                confirmView.Subscriptions = SettingsViewController.GetSubscriptionOptions(productID);

                await _viewController.AddAlertPopupAsync(confirmView, "upgrade");
            }
        }

        /// <summary>
        /// Buys the product, with the screen's loading overlay up until the store answers.
        /// </summary>
        private async void PurchaseButton_Tapped(string productId)
        {
            // IsPurchasing is set here but not cleared; the loading overlay stays up until
            // Purchase completes.
            _viewController.IsPurchasing = true;
            _viewController.Loading(true);
            await StoreKitHelper.Purchase(productId);
            _viewController.Loading(false);
        }

        /// <summary>
        /// The discount card that the offer popup lets the user add.
        /// </summary>
        private DiscountCardRow UpgradeViewController_GetDiscountCardRow()
        {
            // Builds a new row on each call, so each offer captures its own instance.
            return new DiscountCardRow { Title = "Discount Card" };
        }

        #endregion

        #region Table View Source Overrides

        public override nint RowsInSection(UITableView tableview, nint section)
        {
            // A null product list gives no rows.
            return PurchaseManager.Current.AllProducts?.Count ?? 0;
        }

        /// <summary>
        /// A product with its price, or with its state once the user has bought it.
        /// </summary>
        public override UITableViewCell GetCell(UITableView tableView, Foundation.NSIndexPath indexPath)
        {
            // The list is indexed directly, so it must not shrink between RowsInSection and
            // GetCell.
            var product = PurchaseManager.Current.AllProducts[indexPath.Row];
            // Dequeue without an index path returns null when no cell is free, and a new cell is
            // then built.
            var cell = tableView.DequeueReusableCell(UpgradeCell.CellId) as UpgradeCell ?? new UpgradeCell();
            cell.UpdateProductData(product);
            // When several purchases share the id, the last one in the list is shown; a null list
            // means no purchase data.
            var purchase = PurchaseManager.Current.PurchasedProducts?.LastOrDefault(p => p.ProductId == product.ProductId);
            if (purchase != null)
                cell.UpdatePurchaseData(purchase);
            // Removing before adding keeps exactly one handler on a reused cell, so a tap starts
            // one purchase flow.
            cell.UpgradeCellCallBack -= UpgradeCell_ButtonCallBack;
            cell.UpgradeCellCallBack += UpgradeCell_ButtonCallBack;
            return cell;
        }

        public override void RowSelected(UITableView tableView, Foundation.NSIndexPath indexPath)
        {
            // A row tap only clears the highlight; purchases go through the cell's button.
            tableView.DeselectRow(indexPath, false);
        }

        #endregion

        #region Event Handlers

        public void Destroy()
        {
            this._viewController = null;
        }

        #endregion
    }
}
