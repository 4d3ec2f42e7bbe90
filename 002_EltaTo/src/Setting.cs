using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace EltaTo
{
	/// <summary>
	/// Keys of the values that the server supplies with the configuration.
	/// </summary>
	public enum Key
	{
		BaseUrl,
		AppVersion
	}

	/// <summary>
	/// Persistent store of the values that the server supplies (base URL, app version).
	/// </summary>
	public static class Setting
	{
		internal static string PreferenceName(Key key)
		{
			return "setting_" + key.ToString().ToLowerInvariant();
		}

		public static Task<string> Get(Key key)
		{
			return Task.FromResult(Api.Configuration.Current[key]);
		}

		/// <summary>
		/// A missing value keeps the stored one.
		/// </summary>
		public static void Put(Key key, string value)
		{
			if (!string.IsNullOrWhiteSpace(value))
			{
				Preferences.Set(PreferenceName(key), value);
			}
		}
	}

	/// <summary>
	/// In-memory view of the stored server values; the base URL has its scheme and no trailing
	/// slash, so "/rx" becomes "{BaseUrl}/rx".
	/// </summary>
	public static class Api
	{
		public static class Configuration
		{
			public static IReadOnlyDictionary<Key, string> Current
			{
				get
				{
					return new Dictionary<Key, string>
					{
						{ Key.BaseUrl, Preferences.Get(Setting.PreferenceName(Key.BaseUrl), "https://" + Constants.BASE_URL).TrimEnd('/') },
						{ Key.AppVersion, Preferences.Get(Setting.PreferenceName(Key.AppVersion), Constants.APP_SERVER_VERSION) }
					};
				}
			}
		}
	}
}
