// Replacement of Xamarin.Essentials.Connectivity and MainThread for running EltaTo off-device: the
// machine counts as online.
using System;

namespace Xamarin.Essentials
{
	public enum NetworkAccess { Unknown, None, Local, ConstrainedInternet, Internet }

	public class ConnectivityChangedEventArgs : EventArgs
	{
		public ConnectivityChangedEventArgs(NetworkAccess access) { NetworkAccess = access; }

		public NetworkAccess NetworkAccess { get; }
	}

	public static class Connectivity
	{
		public static NetworkAccess NetworkAccess { get; } = NetworkAccess.Internet;

		public static event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged;
	}

	public static class MainThread
	{
		public static void BeginInvokeOnMainThread(Action action) => action();
	}
}
