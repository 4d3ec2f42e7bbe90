using System;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using EltaTo.DataLayer;
using EltaTo.Managers;
using EltaTo.Server;
using Xamarin.Essentials;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace EltaTo.Tests
{
	/// <summary>
	/// Gives each test a data folder and preferences file of its own, the app's singletons reset,
	/// the database opened and the server replacement running on a loopback port.
	/// </summary>
	public abstract class TestEnvironment : IAsyncLifetime
	{
		protected ServerHost Server;
		protected string DataFolder;

		public virtual async Task InitializeAsync()
		{
			DataFolder = Path.Combine(Path.GetTempPath(), "eltato-tests", Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(DataFolder);
			Environment.SetEnvironmentVariable("DATA_FOLDER", DataFolder);
			Environment.SetEnvironmentVariable("PREFERENCES_FILE", Path.Combine(DataFolder, "preferences.json"));
			typeof(Settings).GetField("_settings", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
			ConfigurationManager.Current.Config = null;
			typeof(TransactionManager).GetField("Restored", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(TransactionManager.Current, null);
			LogManager.Current.Clear();
			UberDatabase.Instance = null;
			UberDatabase.Initialize();
			Server = await ServerHost.StartAsync(Path.Combine(DataFolder, "server"));
			Preferences.Set("setting_baseurl", Server.BaseUrl);
		}

		public virtual async Task DisposeAsync()
		{
			await Server.DisposeAsync();
		}

		/// <summary>
		/// Waits up to five seconds for the app's asynchronous work to meet the condition.
		/// </summary>
		protected static void Eventually(System.Func<bool> condition)
		{
			for (int i = 0; i < 50 && !condition(); i++)
				System.Threading.Thread.Sleep(100);
			Assert.True(condition());
		}
	}

	/// <summary>
	/// The test environment with the platform services registered as the start registers them,
	/// the configuration fetched and the analytics user data set.
	/// </summary>
	public abstract class AppTestEnvironment : TestEnvironment
	{
		public override async Task InitializeAsync()
		{
			await base.InitializeAsync();
			Xamarin.Forms.Forms.Init();
			Xamarin.Forms.DependencyService.Register<EltaTo.Interfaces.INotificationService, EltaTo.iOS.Services.NotificationService>();
			Xamarin.Forms.DependencyService.Register<EltaTo.Interfaces.IAnalyticsService, EltaTo.iOS.Services.AnalyticsService>();
			await WebApi.Configuration.Current();
			AnalyticsManager.UpdateAnalyticsData();
		}

		/// <summary>
		/// Runs a screen command and gives the screen once it has settled.
		/// </summary>
		protected static string Run(string command)
		{
			Assert.Null(UIKit.ScreenConsole.Execute(command));
			return UIKit.ScreenConsole.WaitForScreen();
		}
	}
}
