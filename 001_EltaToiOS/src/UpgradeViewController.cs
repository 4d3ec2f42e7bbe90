using Foundation;
using Google.Analytics;
using System;
using System.Threading;
using System.Threading.Tasks;
using UIKit;
using Xamarin.Essentials;
using EltaTo.iOS.Managers;
using EltaTo.iOS.Models;
using EltaTo.iOS.Controls;
using EltaTo.iOS.Views;
using EltaTo.Managers;

namespace EltaTo.iOS
{
    public partial class UpgradeViewController:GalmerexTableViewController
    {

        #region Constants

        /// <summary>
        /// Milliseconds to wait for product data before the loading overlay is taken down anyway.
        /// </summary>
        const int TIME_OUT = 5000;

        #endregion

        #region Computed Properties
        LoadingOverlay _loadingOverlay;
        bool _hasTimerStarted;
        CancellationTokenSource _tokenSource;
        bool _isPurchasing;
        bool _isRestoring;
        #endregion
        #region Constructors

        public override string ScreenName => "Upgrade";

        public UpgradeViewController()
        {
        }
        public UpgradeViewController(IntPtr handle)
            : base(handle)
        {
        }

        #endregion

        #region Custom setter

        public bool IsPurchasing
        {
            // Only true has an effect, logging that the upgrade journey started; false is ignored.
            set
            {
                if (value)
                {
                    AnalyticsClient.LogEvent(AnalyticsEvent.Upgrade, AnalyticsEvent.Actions.UpgradeJourneyStarted);
                    AnalyticsClient.LogEvent(AnalyticsEvent.Categories.Actions.UpgradeJourneyStarted);
                }
            }
        }
        #endregion

        #region Overrides

        public override void ViewDidLoad()
        {
            base.ViewDidLoad();
            // Perform any additional setup after loading the view, typically from a nib.

            _loadingOverlay = new LoadingOverlay(View.Bounds);
            View.AddSubview(_loadingOverlay);
            _loadingOverlay.Hidden = true;
            Title = ScreenName;
            NavigationItem.RightBarButtonItem = new UIBarButtonItem("Restore", UIBarButtonItemStyle.Plain, async (sender, args) => await RestoreMembership());

            // Only a full Internet state starts loading; states other than None and Internet
            // neither load nor subscribe for changes.
            if( Connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                Loading(true);
                InitialiseInventory();
            }
            else if (Connectivity.NetworkAccess == NetworkAccess.None)
            {       
                // this is required because on IOS Connectivity.ConnectivityChanged event will not be raised
                // If no internet is available when the View Loads,but internet is re-established after that
                Connectivity.ConnectivityChanged += ConnectivityChanged;
            }
        }

        private async void ConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
        {
            if (e.NetworkAccess == NetworkAccess.Internet)
            {
                Connectivity.ConnectivityChanged -= ConnectivityChanged;  // Only want to do this once.
                // To allow for the network connection to be initialised before restoring account status.
                await Task.Delay(1500);
                InitialiseInventory();
            }
        }

        bool InventoryInitialised
        {
            // Setting true subscribes the billing events and starts the purchase manager; there is
            // no guard, so setting true twice subscribes twice and each event runs twice.
            set
            {
                PurchaseManager inAppBillingSettings = PurchaseManager.Current;
                if (value)
                {
                    inAppBillingSettings.ReceivedValidProducts += ReceivedValidProducts;
                    inAppBillingSettings.PurchaseDeferred += PurchaseDeferred;
                    inAppBillingSettings.PurchaseFailed += PurchaseFailed;
                    inAppBillingSettings.ProductPurchased += ProductPurchased;
                    inAppBillingSettings.PurchaseUserCanceled += PurchaseCancelled;

                    try
                    {
                        PurchaseManager.Current.InitialisePurchaseManager();
                    }
                    catch (Exception ex)
                    {
                        AnalyticsClient.LogException(new ExceptionReport(ex));
                    }
                }
                else
                {
                    detachEvents();
                }
            }
        }

        private void InitialiseInventory()
        {
            try
            {
                if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                {
                    InventoryInitialised = true;
                    // Marks the timeout as running so ReceivedValidProducts keeps the overlay up
                    // until all data arrives or the timer expires.
                    _hasTimerStarted = true;

                    // Start a timer. Otherwise the UI could be stuck in a spinner state
                    // starting a background task outside the main task so that the main task can finish

                    _tokenSource = new CancellationTokenSource();
                    var token = _tokenSource.Token;

                    _ = Task.Run(async () =>
                    {
                        try
                        {

                            // Five seconds later, the overlay is removed only if products are
                            // still incomplete and the timer was not cancelled; cancelling makes
                            // the delay throw and the catch ends the task.
                            await Task.Delay(TIME_OUT, token);
                            _tokenSource = null;

                            if (!PurchaseManager.AllProductDataFetched && !token.IsCancellationRequested)
                            {
                                _hasTimerStarted = false;
                                // Loading changes UIKit views, so it runs on the main thread.
                                InvokeOnMainThread(() => Loading(false));
                            }
                        }
                        catch (Exception e)
                        {
                            await Task.Delay(0);
                        }
                    }, token);

                }
                else
                {
                    Loading(false);
                }
            }
            catch (Exception e)
            {
                AnalyticsClient.LogException(new ExceptionReport(e, "Purchase Manager-Initializing Inventory"));
            }
        }

        void ReceivedValidProducts(object sender, EventArgs e)
        {
            ReloadData();
            // Full product data cancels the timeout; partial data leaves the overlay up while the
            // timer runs.
            if (PurchaseManager.AllProductDataFetched)
            {
                _hasTimerStarted = false;
                if (_tokenSource != null)
                    _tokenSource.Cancel();
            }
            if( !_hasTimerStarted)
            {
                Loading(false);
            }
        }

        public void Loading(bool isLoading)
        {
            if (_loadingOverlay != null)
            {
                _loadingOverlay.Hidden = !isLoading;
                TableView.UserInteractionEnabled = !isLoading;
            }
        }


        public override void ViewWillAppear(bool animated)
        {
            base.ViewWillAppear(animated);
        }
        public override void ViewDidAppear(bool animated)
        {
            attachEvents();
        }
        public override void ViewDidDisappear(bool animated)
        {
            // Leaving the screen detaches billing and hides the overlay; coming back does not call
            // InitialiseInventory again.
            InventoryInitialised = false;
            _loadingOverlay.Hidden = true;
            Loading(false);
        }

        public override void DidReceiveMemoryWarning()
        {
            base.DidReceiveMemoryWarning();
            // Release any cached data, images, etc that aren't in use.
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            // Release any cached data, images, etc. that aren't in use.
            _loadingOverlay?.Dispose();
            _loadingOverlay = null;
        }
        #endregion

        #region Event handling

        void PurchaseDeferred(object sender, EventArgs e)
        {
            _loadingOverlay.Hidden = true;
            var v = new UpgradeModalViewController();

            // A deferred purchase opens the offers modal using the products eligible for offers.
            v.ProdOffers = PurchaseManager.ProductsEligibleForOffers;
            v.IsOffer = true;
            PresentModal(v);

        }

        void PurchaseFailed(object sender, EventArgs e)
        {
            Console.WriteLine("Purchase Manager - Purchase Failure Notification. Purchase Manager State = " + PurchaseManager.PurchaseManagerState.ToString());
            _loadingOverlay.Hidden = true;

            // Errors are reported only when nothing is waiting to restore or sync; the
            // restore-failure alert is shown only when the state is not restore-succeeded.
            if (PurchaseManager.ProductsToRestore.Count <= 0 && PurchaseManager.ProductsToServer.Count <= 0)
            {
                //Ok we do not have anything to restore and all hte transactions are synced with the server.

                //Dispaly a message only if the account is not current. There could be a scenario where we receive multiple error messages per transaction
                //and the list for both lists could be zero at the end of the function.
                if (PurchaseManager.PurchaseManagerState != PurchaseManager.PurchaseManagerProcessState.PMStateRestorePurchasesSucceeded || !PurchaseManager.Current.HasAccountExpired())
                {
                    //if we are unable to restore because of an error send a crash report
                    if (PurchaseManager.PurchaseManagerState != PurchaseManager.PurchaseManagerProcessState.PMStateRestorePurchasesSucceeded)
                    {
                        var dict = new CrashReportModel()
                        {
                            Error = "PMPurchaseUnsuccesfull",
                            IsRestoreCall = "1",
                            Version = PurchaseManager.PURCHASE_MANAGER_VERSION,
                            PMState = PurchaseManager.PurchaseManagerState.ToString(),
                            PreviousPMState = PurchaseManager.Current.PreviousPurchaseManagerState,
                            IsServerValidateCall = "0"
                        };

                        PurchaseManager.Current.PopulateCustomReport(dict, "PMPurchaseUnsuccesfull");

                        Messages.NoRestore(this);
                    }
                }
            }
        }

        void PurchaseCancelled(object sender, EventArgs e)
        {

            Console.WriteLine("Purchase Manager-Purchase Cancel Notification. Purchase Manager State = " + PurchaseManager.PurchaseManagerState.ToString());

            _loadingOverlay.Hidden = true;
        }

        private void ProductPurchased(object sender, ProductPurchaseEventArgs e)
        {

            Console.WriteLine( "Came Into Product Purchase.( " + PurchaseManager.PurchaseManagerState.ToString() +
                  " ) isRenewed = " + e.IsRenewed + "."
                );

            _loadingOverlay.Hidden = true;

            //For troubleshooting, we want to know the version of buid each event is from
            var dict = new CrashReportModel()
            {
                Version = PurchaseManager.PURCHASE_MANAGER_VERSION,
                PMState = PurchaseManager.PurchaseManagerState.ToString(),
                PreviousPMState = PurchaseManager.Current.PreviousPurchaseManagerState,
                IsServerValidateCall = "0"
            };


            // Acts only on a successful subscription that has not been unsubscribed; other states
            // just hide the overlay.
            if ( (PurchaseManager.PurchaseManagerState == PurchaseManager.PurchaseManagerProcessState.PMStateSubscribeToProductSucceeded) && ( ! PurchaseManager.Current.UnSubscribed))
            {



                PurchaseManager.MustSyncReceipts = true; //this skips the sync before each call and syncs only on first app entry on each session


                AnalyticsClient.LogEvent(AnalyticsEvent.Upgrade, AnalyticsEvent.Actions.UpgradeApp);
                AnalyticsClient.LogEvent(AnalyticsEvent.Categories.Actions.Upgrade);
                
                //Credit old renewal orders
                if (PurchaseManager.ProductsToServer.Count > 0)
                {

                    try
                    {
                        PurchaseManager.Current.SyncReceiptsWithServer();

                    }
                    catch
                    {
                    }


                    // With receipts still waiting to sync, an expired account restores on a
                    // background thread and a current one syncs on the main thread.
                    if (PurchaseManager.Current.HasAccountExpired())
                    {

                        Task.Run(async () => await  RestoreMembership());

                    }
                    else // this is an extra admin step only and we want to switch screens as soon as possible
                    {

                        InvokeOnMainThread(async () => await  SyncMembership());
                    }
                }
                else
                {

                    InvokeOnMainThread(async () =>
                    {
                        // To allow for the network connection to be initialised before restoring account status.
                        await Task.Delay(1500);

                        PromptMembershipStatus();
                    });
                }
            }
        } 
        #endregion

        #region Other Methods

        public void PurchaseComplete()
        {
            if (PurchaseManager.PurchaseManagerState == PurchaseManager.PurchaseManagerProcessState.PMStateSubscribeToProductSucceeded)
            {
                _loadingOverlay.Hidden = true;
                // Both branches prompt the status; only the not-subscribed case also rebuilds the
                // table.
                if (HasSubscribedToProduct())
                {
                    // enable restore pages after purchase
                    PromptMembershipStatus();
                }
                else
                {
                    // enable restore pages after purchase
                    PromptMembershipStatus();
                    ReloadData();
                }
            }
        }

        public void ReloadData()
        {
            BeginInvokeOnMainThread(() =>
            {
                // A new table source is built on the main thread so rows reflect the current
                // purchase state.
                TableView.Source = new UpgradeSource(this);
            });
        }

        private void attachEvents()
        {
            detachEvents();
            PurchaseManager.Current.ReceivedValidProducts += ReceivedValidProducts;
            PurchaseManager.Current.PurchaseDeferred += PurchaseDeferred;
            PurchaseManager.Current.PurchaseFailed += PurchaseFailed;
            PurchaseManager.Current.ProductPurchased += ProductPurchased;
            PurchaseManager.Current.PurchaseUserCanceled += PurchaseCancelled;
            PurchaseManager.Current.InAppProductRestored += ProductsRestored;
        }

        private void detachEvents()
        {
            PurchaseManager.Current.ReceivedValidProducts -= ReceivedValidProducts;
            PurchaseManager.Current.PurchaseDeferred -= PurchaseDeferred;
            PurchaseManager.Current.PurchaseFailed -= PurchaseFailed;
            PurchaseManager.Current.ProductPurchased -= ProductPurchased;
            PurchaseManager.Current.PurchaseUserCanceled -= PurchaseCancelled;
            PurchaseManager.Current.InAppProductRestored -= ProductsRestored;
        }

        /// <summary>
        /// The home screen, whose spinner shows while a plan is changed.
        /// </summary>
        public RootViewController RootView => (TabBarController?.ViewControllers[0] as UINavigationController)?.ViewControllers[0] as RootViewController;

        /// <summary>
        /// Shows the popup over this screen until a choice is made in it.
        /// </summary>
        public Task AddAlertPopupAsync(UpgradePopupView popup, string key)
        {
            var host = new UIViewController { Title = key };
            host.View.AddSubview(popup);
            popup.OnSelectedCard += index => host.DismissViewController(true, null);
            PresentViewController(host, true, null);
            return Task.CompletedTask;
        }

        /// <summary>
        /// Asks the store for the user's purchases; ProductsRestored tells what it found.
        /// </summary>
        Task RestoreMembership()
        {
            _isRestoring = true;
            PurchaseManager.Current.RestoreFromTransactions();
            return Task.CompletedTask;
        }

        void ProductsRestored(object sender, EventArgs e)
        {
            if (!_isRestoring)
                return;
            _isRestoring = false;
            InvokeOnMainThread(() =>
            {
                if (PurchaseManager.PurchaseManagerState == PurchaseManager.PurchaseManagerProcessState.PMStateRestorePurchasesSucceeded)
                    SyncMembership();
                else
                    PurchaseFailed(sender, e);
            });
        }

        /// <summary>
        /// Shows the purchases on the screen while the receipts go to the server.
        /// </summary>
        Task SyncMembership()
        {
            PurchaseManager.Current.SyncReceiptsWithServer();
            ReloadData();
            PromptMembershipStatus();
            return Task.CompletedTask;
        }

        bool HasSubscribedToProduct()
        {
            return !PurchaseManager.Current.HasAccountExpired();
        }

        /// <summary>
        /// Tells the user until when the app is ad free, or that it is not.
        /// </summary>
        void PromptMembershipStatus()
        {
            var message = HasSubscribedToProduct() ? $"Thank you! Ads are removed until {Settings.Current.AdFreeExpiration:d}." : "No purchase is active.";
            var alert = UIAlertController.Create("Remove Ads", message, UIAlertControllerStyle.Alert);
            alert.AddAction(UIAlertAction.Create("OK", UIAlertActionStyle.Default, null));
            PresentViewController(alert, true, null);
        }

        private void ShowMissingPurchaseAlert()
        {
            var alert = UIAlertController.Create("purchase_missing_title", "purchase_missing_message", UIAlertControllerStyle.Alert);

            alert.AddAction(UIAlertAction.Create("purchase_missing_han", UIAlertActionStyle.Cancel, OnMissingPurchaseCancel));
            alert.AddAction(UIAlertAction.Create("purchase_missing_anyway", UIAlertActionStyle.Default, OnMissingPurchaseAnyway));


            PresentViewController(alert, animated: true, completionHandler: null);
        }

        private void ShowMissingPurchaseRetryAlert()
        {
            var alert = UIAlertController.Create("purchase_missing_title", "purchase_missing_message", UIAlertControllerStyle.Alert);

            alert.AddAction(UIAlertAction.Create("purchase_missing_han", UIAlertActionStyle.Cancel, OnMissingPurchaseCancel));
            alert.AddAction(UIAlertAction.Create("purchase_missing_anyway", UIAlertActionStyle.Default, OnMissingPurchaseAnyway));


            PresentViewController(alert, animated: true, completionHandler: null);
        }

        private void OnMissingPurchaseAnyway(UIAlertAction action)
        {
            IsPurchasing = false;
        }
        private void OnMissingPurchaseCancel(UIAlertAction action)
        {
            AnalyticsClient.LogEvent(AnalyticsEvent.MissingPurchase, AnalyticsEvent.Actions.ContinuePurchase);
        } 
        #endregion
    }
}
