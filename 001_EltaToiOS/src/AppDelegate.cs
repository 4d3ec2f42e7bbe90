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

        public override bool FinishedLaunching(UIApplication application, NSDictionary launchOptions)
        {
            Forms.Init();
            FileFactory.Create = () => new FileService();
            NotificationFactory.Create = () => new NotificationService();
            AnalyticsFactory.Create = () => AnalyticsService.Current;
            DependencyService.Register<IFileService, FileService>();
            DependencyService.Register<INotificationService, NotificationService>();
            DependencyService.Register<IAnalyticsService, AnalyticsService>();
            Settings.Current.ContentManager = new ContentManager();

            UberDatabase.Initialize();
            LogManager.Current.RestoreLog();
            WebApi.Configuration.Current().GetAwaiter().GetResult();
            AnalyticsManager.UpdateAnalyticsData();
            Settings.Current.CheckAdFree();

            settingsNav = new UINavigationController(new SettingsViewController());
            adminTabs = new TabBarController();
            adminTabs.ViewControllers = new UIViewController[]
            {
                new UINavigationController(new RootViewController()),
                new UINavigationController(new DiscountCardViewController()),
                settingsNav
            };

            Window = new UIWindow(UIScreen.MainScreen.Bounds) { RootViewController = adminTabs };
            Window.MakeKeyAndVisible();
            return true;
        }
    }
}
