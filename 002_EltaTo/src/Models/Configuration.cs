using System.Collections.Generic;
using Newtonsoft.Json;

namespace EltaTo.Models
{
	/// <summary>
	/// Root of the remote app configuration, filled by Newtonsoft.Json; Preserve keeps the linker
	/// from stripping members that are only reached through reflection.
	/// </summary>
	[JsonObject(MemberSerialization.OptIn)]
	[Preserve(AllMembers = true)]
	public class Configuration
	{
		/// <summary>
		/// JsonConstructor makes the deserializer use this empty constructor and then assign each
		/// property.
		/// </summary>
		[JsonConstructor]
		public Configuration() {}

		[JsonProperty("version")]
		public int Version { private get; set; }

		[JsonProperty("analytics")]
		public AnalyticSettings Analytics { private get; set; }

		[JsonProperty("cookieNames")]
		public CookieSettings CookieNames { private get; set; }

		[JsonProperty("contact")]
		public ContactSettings Contact { private get; set; }

		[JsonProperty("api")]
		public ApiSettings Api { private get; set; }

		[JsonProperty("navigation")]
		public NavigationSettings Navigation { private get; set; }

		/// <summary>
		/// Stays null, not empty, when the "appProducts" key is absent.
		/// </summary>
		[JsonProperty("appProducts")]
		public List<string> AppProducts { private get; set; }

		[JsonProperty("events")]
		public EventSettings Events { private get; set; }
	}


	/// <summary>
	/// Analytics switches for each provider; a missing provider block leaves its property null.
	/// </summary>
	[System.Security.SecurityCritical]
	[JsonObject(MemberSerialization.OptIn)]
	[Preserve(AllMembers = true)]
	public class AnalyticSettings
	{
		[JsonConstructor]
		public AnalyticSettings() {}

		[JsonProperty("google")]
		public AnalyticsGoogleSettings Google { private get; set; }

		[JsonProperty("xamarin")]
		public AnalyticsXamarinSettings Xamarin { private get; set; }
	}
	[JsonObject(MemberSerialization.OptIn)]
	[Preserve(AllMembers = true)]
	public class AnalyticsGoogleSettings
	{
		[JsonConstructor]
		public AnalyticsGoogleSettings() { }

		/// <summary>
		/// A missing boolean key deserializes as false, so each tracking switch stays off unless
		/// the config turns it on.
		/// </summary>
		[JsonProperty("enabled")]
		public bool Enabled { private get; set; }

		[JsonProperty("errorTracking")]
		public bool ErrorTracking { private get; set; }

		[JsonProperty("eventTracking")]
		public bool EventTracking { private get; set; }

		/// <summary>
		/// Dimension and metric slots are plain integers from the config; an absent key yields
		/// zero.
		/// </summary>
		[JsonProperty("userLoggedInDimension")]
		public int UserLoggedInDimension { private get; set; }

		[JsonProperty("userIsProfessionalDimension")]
		public int UserIsProfessionalDimension { private get; set; }

		[JsonProperty("userHasAdFreeMetric")]
		public int UserHasAdFreeMetric { private get; set; }

		[JsonProperty("userApiMapping")]
		public List<ValueMapping> UserApiMapping { private get; set; }
	}

	/// <summary>
	/// Pairs a value key with an analytics dimension index, one entry per item in "userApiMapping".
	/// </summary>
	[JsonObject(MemberSerialization.OptIn)]
	[Preserve(AllMembers = true)]
	public class ValueMapping
	{
		[JsonConstructor]
		public ValueMapping() { }

		[JsonProperty("valueMap")]
		public string ValueMap { private get; set; }

		[JsonProperty("dimension")]
		public int Dimension { private get; set; }
	}

	[JsonObject(MemberSerialization.OptIn)]
	[Preserve(AllMembers = true)]
	public class AnalyticsXamarinSettings
	{
		[JsonConstructor]
		public AnalyticsXamarinSettings() { }

		[JsonProperty("enabled")]
		public bool Enabled { private get; set; }
	}

	[JsonObject(MemberSerialization.OptIn)]
	[Preserve(AllMembers = true)]
	public class ContactSettings
	{
		[JsonConstructor]
		public ContactSettings() { }

		[JsonProperty("email")]
		public string Email { private get; set; }
	}

	/// <summary>
	/// Holds cookie names only, not cookie values; each string is a key to look up.
	/// </summary>
	[JsonObject(MemberSerialization.OptIn)]
	[Preserve(AllMembers = true)]
	public class CookieSettings
	{
		[JsonConstructor]
		public CookieSettings() { }

		[JsonProperty("applicationSource")]
		public string ApplicationSource { private get; set; }

		/// <summary>
		/// The JSON key is "applicationVersion" although the property is named
		/// ApplicationServerVersion.
		/// </summary>
		[JsonProperty("applicationVersion")]
		public string ApplicationServerVersion { private get; set; }

		[JsonProperty("userId")]
		public string UserId { private get; set; }

		[JsonProperty("userPassword")]
		public string UserPassword { private get; set; }

		[JsonProperty("userSession")]
		public string UserSession { private get; set; }

		[JsonProperty("userRefresh")]
		public string UserRefresh { private get; set; }

		[JsonProperty("disableAdvertising")]
		public string DisableAdvertising { private get; set; }

		[JsonProperty("hadLoggedIn")]
		public string HadLoggedin { private get; set; }
	}

	/// <summary>
	/// Endpoint groups, one per JSON key; any group missing from the config stays null.
	/// </summary>
	[JsonObject(MemberSerialization.OptIn)]
	[Preserve(AllMembers = true)]
	public class ApiSettings
	{
		[JsonConstructor]
		public ApiSettings() { }

		[JsonProperty("search")]
		public ApiSearchSetting Search { private get; set; }

		[JsonProperty("searchWeb")]
		public ApiSearchWebSetting SearchWeb { private get; set; }

		[JsonProperty("user")]
		public ApiUserSetting User { private get; set; }

		[JsonProperty("log")]
		public ApiLogSetting Log { private get; set; }

		[JsonProperty("searchPharmacy")]
		public ApiSearchPharmacySetting SearchPharmacy { private get; set; }

		[JsonProperty("mednotes")]
		public ApiMedNotesSetting MedNotes { private get; set; }

		[JsonProperty("transaction")]
		public ApiTransactionSetting Transaction { private get; set; }

		[JsonProperty("validation")]
		public ApiValidationSetting Validation { private get; set; }
	}

	[JsonObject(MemberSerialization.OptIn)]
	[Preserve(AllMembers = true)]
	public class ApiSearchSetting
	{
		[JsonConstructor]
		public ApiSearchSetting() { }

		/// <summary>
		/// Base search address; Parameter supplies the query field name used with it.
		/// </summary>
		[JsonProperty("url")]
		public string Url { private get; set; }

		[JsonProperty("parameter")]
		public string Parameter { private get; set; }

		[JsonProperty("apiMapping")]
		public SearchApiMapping Mapping { private get; set; }
	}
}
