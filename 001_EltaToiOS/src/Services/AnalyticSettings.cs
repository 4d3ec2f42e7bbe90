using System.ComponentModel;

namespace EltaTo.iOS.Services
{
	/// <summary>
	/// The tracker's settings that AnalyticsService copies onto the shared tracker whenever one of
	/// them changes.
	/// </summary>
	public class AnalyticSettings : INotifyPropertyChanged
	{
		public event PropertyChangedEventHandler PropertyChanged;

		public string ScreenName { get; set; }
		public double DispatchInterval { get; set; } = Constants.DEFAULT_ANALYTICS_DISPATCH;
		public bool DryRun { get; set; }
		public string UserId { get; set; }
		public string ClientId { get; set; }
	}
}
