/*
 * Holds the tracker's settings as properties whose setters all go through Set, so each assignment
 * raises PropertyChanged with that property's name.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace EltaTo.iOS.Services
{
	/// <summary>
	/// The tracker's settings that AnalyticsService copies onto the shared tracker whenever one of
	/// them changes.
	/// </summary>
	public class AnalyticSettings : INotifyPropertyChanged
	{
		string _screenName;
		/// <summary>
		/// Starts at the app's default dispatch interval, while the other fields stay null or false
		/// until set.
		/// </summary>
		double _dispatchInterval = Constants.DEFAULT_ANALYTICS_DISPATCH;
		bool _dryRun;
		string _userId;
		string _clientId;

		public event PropertyChangedEventHandler PropertyChanged;

		public string ScreenName { get => _screenName; set => Set(ref _screenName, value); }
		public double DispatchInterval { get => _dispatchInterval; set => Set(ref _dispatchInterval, value); }
		public bool DryRun { get => _dryRun; set => Set(ref _dryRun, value); }
		public string UserId { get => _userId; set => Set(ref _userId, value); }
		public string ClientId { get => _clientId; set => Set(ref _clientId, value); }

		/// <summary>
		/// The compiler fills name with the calling property's name. The event fires on every
		/// assignment, even one that stores the same value, and only after the field holds it.
		/// </summary>
		void Set<T>(ref T field, T value, [CallerMemberName] string name = null)
		{
			field = value;
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
		}
	}
}
