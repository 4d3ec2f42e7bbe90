using Foundation;
using UIKit;
using Xamarin.Forms;

using EltaTo.Analytics;
using EltaTo.DataLayer;
using EltaTo.Interfaces;
using EltaTo.Managers;
using EltaTo.Models;
using EltaTo.iOS.LockControllers;
using EltaTo.iOS.Managers;
using EltaTo.iOS.Services;

namespace EltaTo.iOS
{
    /// <summary>
    /// The app's start: registers the platform services with the core, opens the database,
    /// restores the event log, fetches the configuration and shows the tabs.
    /// </summary>
    [Register("AppDelegate")]
    public class AppDelegate : UIApplicationDelegate
    {
        public override UIWindow Window { get; set; }

        public TabBarController adminTabs;
        public UINavigationController settingsNav;

        /// <summary>
        /// The device's notification token, which the admin login page receives.
        /// </summary>
        public string Token => Settings.Current.NotificationToken;

        public override bool FinishedLaunching(UIApplication application, NSDictionary launchOptions)
        {
            Forms.Init();
            FileFactory.Create = () => FileService.Current;
            NotificationFactory.Create = () => new NotificationService();
            AnalyticsFactory.Create = () => AnalyticsService.Current;
            DependencyService.RegisterSingleton<IFileService>(FileService.Current);
            DependencyService.Register<INotificationService, NotificationService>();
            DependencyService.Register<IAnalyticsService, AnalyticsService>();
            Settings.Current.ContentManager = new ContentManager();

            UberDatabase.Initialize();
            LogManager.Current.RestoreLog();
            WebApi.Configuration.Current().GetAwaiter().GetResult();
            AnalyticsManager.UpdateAnalyticsData();
            Settings.Current.CheckAdFree();

            settingsNav = new UINavigationController(new SettingsViewController()) { TabBarItem = new UITabBarItem("Settings", null, 2) };
            adminTabs = new TabBarController();
            adminTabs.ViewControllers = new UIViewController[]
            {
                new UINavigationController(new RootViewController()) { TabBarItem = new UITabBarItem("Home", null, 0) },
                new UINavigationController(new DiscountCardViewController()) { TabBarItem = new UITabBarItem("Discount Card", null, 1) },
                settingsNav
            };

            Window = new UIWindow(UIScreen.MainScreen.Bounds) { RootViewController = adminTabs };
            Window.MakeKeyAndVisible();

            // The user's kept receipts, for the upload and the ad-free check that the home screen runs once they are restored.
            TransactionManager.Current.OperatingSystem = TransactionReceipt.OSType.iOS;
            TransactionManager.Current.Restore(Settings.Current.UserGuid).GetAwaiter().GetResult();

            // A PIN-protected app opens behind its PIN screen, which only the stored PIN (or biometrics) leaves.
            if (Settings.Current.IsPinProtected)
            {
                var options = new LockViewOptions
                {
                    VerificationPin = Settings.Current.PinValue,
                    CanCancel = false,
                    DeferBiometricsID = false,
                    CallbackHandler = (isValid, pin) => { if (isValid && (pin == "" || pin == Settings.Current.PinValue)) adminTabs.DismissViewController(true, null); }
                };
                adminTabs.PresentViewController(new LockSetViewController(options) { ModalInPresentation = true }, false, null);
            }
            return true;
        }
    }
}
