using EltaTo.Managers;

namespace EltaTo.Models
{
	/// <summary>
	/// The app's current look and behaviour: the configuration that ConfigurationManager holds.
	/// </summary>
	public class ApplicationSettings
	{
		public static ApplicationSettings Current { get; } = new ApplicationSettings();

		public Configuration CurrentSkin => ConfigurationManager.Current.Config;
	}
}
