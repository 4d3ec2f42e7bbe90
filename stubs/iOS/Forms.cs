// Plain stand-in of Xamarin.Forms' iOS platform start (Xamarin.Forms.Forms.Init) for running EltaTo off-device:
// gives the real Xamarin.Forms core the platform services its DependencyService and Device need.
using System;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Foundation;
using UIKit;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
	public static class Forms
	{
		public static bool IsInitialized { get; private set; }

		public static void Init()
		{
			if (IsInitialized)
				return;
			// The idiom is always Phone here, while Forms.Init on iOS takes it from the device and
			// gives Tablet on an iPad.
			Device.SetIdiom(TargetIdiom.Phone);
			Device.PlatformServices = new PlatformServices();
			IsInitialized = true;
		}

		/// <summary>No run loop: work for the main thread runs at once; assemblies are the ones loaded in the process.</summary>
		class PlatformServices : IPlatformServices
		{
			static readonly HttpClient Http = new HttpClient();

			/// <summary>
			/// Always false, so callers never marshal to a main thread; on iOS this is true off the
			/// main thread.
			/// </summary>
			public bool IsInvokeRequired => false;
			public OSAppTheme RequestedTheme => OSAppTheme.Light;
			public string RuntimePlatform => Device.iOS;

			public void BeginInvokeOnMainThread(Action action) => action();
			public Ticker CreateTicker() => new TimerTicker();
			public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
			public string GetHash(string input) => GetMD5Hash(input);

			public string GetMD5Hash(string input)
			{
				using (var md5 = MD5.Create())
					return BitConverter.ToString(md5.ComputeHash(Encoding.UTF8.GetBytes(input))).Replace("-", "").ToLowerInvariant();
			}

			/// <summary>The default iOS text sizes in points.</summary>
			public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => size switch
			{
				NamedSize.Micro => 12, NamedSize.Small => 14, NamedSize.Large => 22, NamedSize.Title => 28,
				NamedSize.Subtitle => 22, NamedSize.Caption => 12, NamedSize.Header => 34, _ => 17
			};

			public Color GetNamedColor(string name) => Color.Default;
			public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => Http.GetStreamAsync(uri, cancellationToken);
			public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException("no isolated storage in the iOS stand-in");
			public void OpenUriAction(Uri uri) => UIApplication.SharedApplication.OpenUrl(new NSUrl(uri.AbsoluteUri));

			public void StartTimer(TimeSpan interval, Func<bool> callback)
			{
				Timer timer = null;
				timer = new Timer(_ => { if (!callback()) timer.Dispose(); }, null, interval, interval);
			}

			public void QuitApplication() => throw new InvalidOperationException("iOS apps cannot quit themselves");
			/// <summary>
			/// Gives an empty request and measures nothing, unlike the iOS platform, which sizes
			/// the native view.
			/// </summary>
			public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest();
		}

		class TimerTicker : Ticker
		{
			Timer _timer;
			protected override void EnableTimer() => _timer = new Timer(_ => SendSignals(), null, 15, 15);
			protected override void DisableTimer() => _timer?.Dispose();
		}
	}
}
