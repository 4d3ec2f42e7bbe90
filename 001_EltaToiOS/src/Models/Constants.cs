namespace EltaTo.Models
{
	/// <summary>
	/// The web navigation state that WebNavigationDelegate reads and keeps between screens.
	/// </summary>
	public static class Constants
	{
		/// <summary>
		/// The agent of pages off the app's domain.
		/// </summary>
		public const string UserAgentDefault = "Mozilla/5.0 (iPhone; CPU iPhone OS like Mac OS X) AppleWebKit (KHTML, like Gecko) Mobile";

		/// <summary>
		/// While set, the web screens cancel every navigation and close.
		/// </summary>
		public static bool InBrowser { get; set; }

		/// <summary>
		/// "" on labeling screens, else the forward URL the navigation delegate remembers, or null.
		/// </summary>
		public static string Temp { get; set; }

		public static bool InternalSite { get; set; }

		public static WebNavigationState Current { get; } = new WebNavigationState();
	}

	public class WebNavigationState
	{
		public int Page { get; set; }

		/// <summary>
		/// The agent of pages on the app's domain; reset to the default once a page leaves it.
		/// </summary>
		public string UserAgent { get; set; } = Constants.UserAgentDefault + " " + EltaTo.Constants.APPLICATION_ID;
	}
}
