using Foundation;
using UIKit;
using Xamarin.Forms;

using EltaTo.Analytics;
using EltaTo.DataLayer;
using EltaTo.Interfaces;
using EltaTo.Managers;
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
            return true;
        }
    }
}
