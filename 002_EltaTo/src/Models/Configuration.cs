/*
 * Models the application configuration read from JSON. A root Configuration holds nested settings
 * for analytics, cookie names, contact, API endpoints, navigation and events, plus a few scalar
 * fields. Every class here is opt-in, so only members with JsonProperty are read or written. The
 * computed shortcuts on Configuration therefore never appear in JSON and are derived from the
 * nested settings on each read. Those shortcuts use null-conditional access at each step, so a
 * missing section gives null instead of throwing.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace EltaTo.Models
{
	/// <summary>
	/// OptIn makes the serializer ignore every member without JsonProperty, which keeps the derived
	/// URL and mapping properties below out of the JSON.
	/// </summary>
	[JsonObject(MemberSerialization.OptIn)]
	[Preserve(AllMembers = true)]
	public class Configuration
	{
		[JsonConstructor]
		public Configuration() {}

		/// <summary>
		/// Stays 0 when the JSON has no "version" key.
		/// </summary>
		[JsonProperty("version")]
		public int Version { get; set; }

		[JsonProperty("analytics")]
		public AnalyticSettings Analytics { get; set; }

		[JsonProperty("cookieNames")]
		public CookieSettings CookieNames { get; set; }

		[JsonProperty("contact")]
		public ContactSettings Contact { get; set; }

		[JsonProperty("api")]
		public ApiSettings Api { get; set; }

		[JsonProperty("navigation")]
		public NavigationSettings Navigation { get; set; }

		[JsonProperty("appProducts")]
		public List<string> AppProducts { get; set; }

		[JsonProperty("events")]
		public EventSettings Events { get; set; }

		[JsonProperty("baseUrl")]
		public string BaseUrl { get; set; }

		[JsonProperty("appVersion")]
		public string AppVersion { get; set; }

		[JsonProperty("pharmacyType")]
		public string PharmacyType { get; set; }

		/// <summary>
		/// The configuration names one URL for each service, which the Dev and Prod modes share.
		/// </summary>
		public string SearchUrl => Api?.Search?.Url;
		/// <summary>
		/// Both variants are null whenever Api, Api.Search or its url is absent.
		/// </summary>
		public string SearchUrlDev => SearchUrl;
		public string SearchUrlProd => SearchUrl;

		public string TransactionUrl => Api?.Transaction?.Url;
		public string TransactionUrlDev => TransactionUrl;
		public string TransactionUrlProd => TransactionUrl;

		public string LogUrl => Api?.Log?.Url;
		public string LogUrlDev => LogUrl;
		public string LogUrlProd => LogUrl;

		/// <summary>
		/// A new empty list is built on each read when the navigation section or its list is
		/// missing, so items added to that fallback are not kept; WhiteListPaths works the same
		/// way.
		/// </summary>
		public List<string> BrowserOnlyPaths => Navigation?.BrowserOnlyPaths ?? new List<string>();
		public List<string> WhiteListPaths => Navigation?.WhiteList ?? new List<string>();

		public string SearchPharmacyUrl => Api?.SearchPharmacy?.Url;
		/// <summary>
		/// Interpolation renders null parts as nothing, so with the pharmacy section absent the
		/// result is just "?". With Url "x/pharmacy" and ParameterZip "zip=" the result is
		/// "x/pharmacy?zip=".
		/// </summary>
		public string SearchPharmacyByZipUrl => $"{SearchPharmacyUrl}?{Api?.SearchPharmacy?.ParameterZip}";
		public string SearchPharmacyByLocationUrl => $"{SearchPharmacyUrl}?{Api?.SearchPharmacy?.ParameterLocation}";

		/// <summary>
		/// The web search mapping, carrying the pharmacy search mapping beside it.
		/// </summary>
		public SearchApiMapping SearchMapping
		{
			// Each read writes the pharmacy mapping into the search mapping object itself,
			// overwriting any earlier value, so every holder of that object sees the change.
			get
			{
				var mapping = Api?.Search?.Mapping;
				// With no search mapping the getter returns null and attaches nothing.
				if (mapping != null)
				{
					// Assigned even when the pharmacy section or its mapping is missing, in which
					// case the field is set to null.
					mapping.PharmacyMapping = Api?.SearchPharmacy?.Mapping;
				}
				return mapping;
			}
		}
	}


	[System.Security.SecurityCritical]
	[JsonObject(MemberSerialization.OptIn)]
	[Preserve(AllMembers = true)]
	public class AnalyticSettings
	{
		[JsonConstructor]
		public AnalyticSettings() {}

		[JsonProperty("google")]
		public AnalyticsGoogleSettings Google { get; set; }

		[JsonProperty("xamarin")]
		public AnalyticsXamarinSettings Xamarin { get; set; }
	}
	/// <summary>
	/// The three flags default to false, and the dimension and metric indexes default to 0, when
	/// their keys are missing from the JSON.
	/// </summary>
	[JsonObject(MemberSerialization.OptIn)]
	[Preserve(AllMembers = true)]
	public class AnalyticsGoogleSettings
	{
		[JsonConstructor]
		public AnalyticsGoogleSettings() { }

		[JsonProperty("enabled")]
		public bool Enabled { get; set; }

		[JsonProperty("errorTracking")]
		public bool ErrorTracking { get; set; }

		[JsonProperty("eventTracking")]
		public bool EventTracking { get; set; }

		[JsonProperty("userLoggedInDimension")]
		public int UserLoggedInDimension { get; set; }

		[JsonProperty("userIsProfessionalDimension")]
		public int UserIsProfessionalDimension { get; set; }

		[JsonProperty("userHasAdFreeMetric")]
		public int UserHasAdFreeMetric { get; set; }

		[JsonProperty("userApiMapping")]
		public List<ValueMapping> UserApiMapping { get; set; }
	}

	/// <summary>
	/// Pairs a valueMap string with an integer dimension; these entries arrive as the
	/// userApiMapping list of the Google analytics settings.
	/// </summary>
	[JsonObject(MemberSerialization.OptIn)]
	[Preserve(AllMembers = true)]
	public class ValueMapping
	{
		[JsonConstructor]
		public ValueMapping() { }

		[JsonProperty("valueMap")]
		public string ValueMap { get; set; }

		[JsonProperty("dimension")]
		public int Dimension { get; set; }
	}

	[JsonObject(MemberSerialization.OptIn)]
	[Preserve(AllMembers = true)]
	public class AnalyticsXamarinSettings
	{
		[JsonConstructor]
		public AnalyticsXamarinSettings() { }

		[JsonProperty("enabled")]
		public bool Enabled { get; set; }
	}

	[JsonObject(MemberSerialization.OptIn)]
	[Preserve(AllMembers = true)]
	public class ContactSettings
	{
		[JsonConstructor]
		public ContactSettings() { }

		[JsonProperty("email")]
		public string Email { get; set; }
	}

	/// <summary>
	/// Holds cookie names taken from the configuration. The JSON key, not the property name,
	/// decides the match, so ApplicationServerVersion reads "applicationVersion" and HadLoggedin
	/// reads "hadLoggedIn".
	/// </summary>
	[JsonObject(MemberSerialization.OptIn)]
	[Preserve(AllMembers = true)]
	public class CookieSettings
	{
		[JsonConstructor]
		public CookieSettings() { }

		[JsonProperty("applicationSource")]
		public string ApplicationSource { get; set; }

		[JsonProperty("applicationVersion")]
		public string ApplicationServerVersion { get; set; }

		[JsonProperty("userId")]
		public string UserId { get; set; }

		[JsonProperty("userPassword")]
		public string UserPassword { get; set; }

		[JsonProperty("userSession")]
		public string UserSession { get; set; }

		[JsonProperty("userRefresh")]
		public string UserRefresh { get; set; }

		[JsonProperty("disableAdvertising")]
		public string DisableAdvertising { get; set; }

		[JsonProperty("hadLoggedIn")]
		public string HadLoggedin { get; set; }
	}

	/// <summary>
	/// Each endpoint section is null when its key is absent, and the Configuration shortcuts rely
	/// on null-conditional access to cope with that.
	/// </summary>
	[JsonObject(MemberSerialization.OptIn)]
	[Preserve(AllMembers = true)]
	public class ApiSettings
	{
		[JsonConstructor]
		public ApiSettings() { }

		[JsonProperty("search")]
		public ApiSearchSetting Search { get; set; }

		[JsonProperty("searchWeb")]
		public ApiSearchWebSetting SearchWeb { get; set; }

		[JsonProperty("user")]
		public ApiUserSetting User { get; set; }

		[JsonProperty("log")]
		public ApiLogSetting Log { get; set; }

		[JsonProperty("searchPharmacy")]
		public ApiSearchPharmacySetting SearchPharmacy { get; set; }

		[JsonProperty("mednotes")]
		public ApiMedNotesSetting MedNotes { get; set; }

		[JsonProperty("transaction")]
		public ApiTransactionSetting Transaction { get; set; }

		[JsonProperty("validation")]
		public ApiValidationSetting Validation { get; set; }
	}

	/// <summary>
	/// Url feeds SearchUrl and its Dev and Prod variants. Mapping is what
	/// Configuration.SearchMapping returns after attaching the pharmacy mapping.
	/// </summary>
	[JsonObject(MemberSerialization.OptIn)]
	[Preserve(AllMembers = true)]
	public class ApiSearchSetting
	{
		[JsonConstructor]
		public ApiSearchSetting() { }

		[JsonProperty("url")]
		public string Url { get; set; }

		[JsonProperty("parameter")]
		public string Parameter { get; set; }

		[JsonProperty("apiMapping")]
		public SearchApiMapping Mapping { get; set; }
	}
}
