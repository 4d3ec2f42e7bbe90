using System;
using System.Globalization;
using EltaTo.Managers;

namespace EltaTo.WebApi
{
	/// <summary>
	/// Absolute request URLs: the configuration from the base-URL setting, the rest from the loaded
	/// configuration.
	/// </summary>
	public static class UrlBuilder
	{
		public static string Configuration
		{
			get { return Api.Configuration.Current[Key.BaseUrl] + Constants.URL_APP_CONFIG + Constants.APP_SERVER_VERSION; }
		}

		public static string Log
		{
			get { return ConfigurationManager.LogUrl; }
		}

		public static string Transaction
		{
			get { return ConfigurationManager.TransactionUrl; }
		}

		public static string Validation(string service, string uuid)
		{
			return $"{ConfigurationManager.Current.Config?.Api?.Validation?.Url}?service={Uri.EscapeDataString(service)}&uuid={Uri.EscapeDataString(uuid)}";
		}

		public static string UserDetails
		{
			get
			{
				var user = ConfigurationManager.Current.Config?.Api?.User;
				return $"{user?.Url}?{user?.UserGuidValueMap?.TrimStart('/')}={Uri.EscapeDataString(Settings.Current.UserGuid ?? string.Empty)}";
			}
		}

		/// <summary>
		/// The same URL serves get, update and create.
		/// </summary>
		public static string UserDetailsUpdate
		{
			get { return ConfigurationManager.Current.Config?.Api?.User?.Url; }
		}

		public static string Search(string term)
		{
			return $"{ConfigurationManager.SearchUrl}?{ConfigurationManager.Current.Config?.Api?.Search?.Parameter}={Uri.EscapeDataString(term)}";
		}

		public static string Pharmacy(double latitude, double longitude)
		{
			return string.Format(CultureInfo.InvariantCulture, ConfigurationManager.SearchPharmacyByLocationUrl, latitude, longitude);
		}

		public static string PharmacyZip(int zip)
		{
			return string.Format(CultureInfo.InvariantCulture, ConfigurationManager.SearchPharmacyByZipUrl, zip);
		}
	}

	/// <summary>
	/// Tile refresh after the base URL changes: the next read rebuilds the web applications.
	/// </summary>
	public static class Tile2
	{
		public static void ForceUpdate(string baseUrl)
		{
			Settings.Current.ResetWebApplications();
		}
	}

	/// <summary>
	/// The pharmacy type or network that the configuration names.
	/// </summary>
	public static class Pharmacy2
	{
		public static string Type { get; set; }
	}
}
