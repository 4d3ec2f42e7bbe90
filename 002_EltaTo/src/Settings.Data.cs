/*
 * Part of Settings that builds the rows of the settings screen, reloads stored web-application
 * tiles, asks the validation service about ad-free status and keeps arbitrary values as JSON in
 * Xamarin.Essentials Preferences. CreateApplicationSettings both returns the rows and assigns the
 * switch properties such as ProfessionalSetting, so each call replaces those instances.
 * GetJsonData and ValidateUUIDAdFree work on shared state of the class, _webApplications and the
 * ad-free values, rather than returning data. The static store methods wrap Preferences with a
 * "store_" key prefix and JSON text, so TryGet and Set must agree on the type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;

using Xamarin.Essentials;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using EltaTo.WebApi;

namespace EltaTo
{
	public partial class Settings
	{
		/// <summary>
		/// Preferences key, read directly without the "store_" prefix, whose value is a JSON array
		/// of WebApplication.
		/// </summary>
		const string KEY_WEB_APPLICATIONS = "webapplications";

		/// <summary>
		/// The switches are attached from the start, so their values can be read at once.
		/// </summary>
		Settings()
		{
			var rows = ApplicationSettings;
		}

		public int? UserProfileId { get; set; }

		/// <summary>
		/// Every settings row, with the switches attached and started from their stored values.
		/// </summary>
		List<ApplicationSetting> CreateApplicationSettings()
		{
			// Only the first two switches read a stored value here, falling back to
			// IsProfessionalDefault and IsAutoLoginDefault. The next four get no Value, so they
			// start at SwitchSetting's default until something else sets them.
			ProfessionalSetting = new SwitchSetting { SectionType = SettingsSectionType.Account, PropertyType = SettingProperty.IsProfessional, Description = "Healthcare Professional", Value = Preferences.Get(KEY_IS_PROFESSIONAL, IsProfessionalDefault), Name = KEY_IS_PROFESSIONAL };
			AutoLoginSetting = new SwitchSetting { SectionType = SettingsSectionType.Account, PropertyType = SettingProperty.IsAutoLogin, Description = "Keep me logged in", Value = Preferences.Get(KEY_IS_AUTO_LOGIN, IsAutoLoginDefault), Name = KEY_IS_AUTO_LOGIN };
			PinProtectedSetting = new SwitchSetting { SectionType = SettingsSectionType.Account, PropertyType = SettingProperty.IsPinProtected, Description = "PIN Lock", Name = ApplicationSetting.IS_LOCKED_NAME };
			SavingSearchSetting = new SwitchSetting { SectionType = SettingsSectionType.Account, PropertyType = SettingProperty.IsSavingSearch, Description = "Save searches", Name = KEY_IS_SAVING_SEARCH };
			SharingStatsSetting = new SwitchSetting { SectionType = SettingsSectionType.Account, PropertyType = SettingProperty.IsSharingStats, Description = "Share usage statistics", Name = KEY_IS_SHARING_STATS };
			ScreenSecuredSetting = new SwitchSetting { SectionType = SettingsSectionType.Account, PropertyType = SettingProperty.IsScreenSecured, Description = "Secure screen", Name = KEY_IS_SCREEN_SECURED };
			_versionSetting = new TextSetting { SectionType = SettingsSectionType.About, Description = "Version", Value = Assembly.GetEntryAssembly()?.GetName().Version?.ToString() ?? Constants.APP_SERVER_VERSION };

			// The Notifications switch is not kept in a property and starts from its stored value,
			// false when none is stored.
			var rows = new List<ApplicationSetting>
			{
				ProfessionalSetting, AutoLoginSetting, PinProtectedSetting, SavingSearchSetting, SharingStatsSetting, ScreenSecuredSetting,
				new SwitchSetting { SectionType = SettingsSectionType.Account, Description = "Notifications", Value = Preferences.Get(ApplicationSetting.IS_NOTIFICATION_NAME, false), Name = ApplicationSetting.IS_NOTIFICATION_NAME },
				new TextSetting { SectionType = SettingsSectionType.Account, Description = "Clear history", Action = SettingAction.ClearHistory },
				new TextSetting { SectionType = SettingsSectionType.Account, Description = "Log out", Action = SettingAction.Logout, RequiresLogin = true, IsHideForAnonymous = true },
				new LinkSetting { SectionType = SettingsSectionType.Upgrades, Description = "Remove Ads", Value = Constants.APP_UPGRADE_URL },
				new TextSetting { SectionType = SettingsSectionType.Upgrades, Description = "Send purchases", Action = SettingAction.SendTransactions },
				new TextSetting { SectionType = SettingsSectionType.Feedback, PropertyType = SettingProperty.ReportProblem, Description = "Report a problem" },
				new TextSetting { SectionType = SettingsSectionType.Feedback, PropertyType = SettingProperty.MakeSuggestion, Description = "Make a suggestion" },
				new LinkSetting { SectionType = SettingsSectionType.Feedback, PropertyType = SettingProperty.RateReview, Description = "Rate this app" },
				new TextSetting { SectionType = SettingsSectionType.Feedback, PropertyType = SettingProperty.SubmitEventLog, Description = "Submit event log" },
				_versionSetting
			};
			// IDs follow list order from 1, so the 16 rows get 1 to 16 and the version row is 16.
			// Inserting a row shifts the ID of every row after it.
			for (int i = 0; i < rows.Count; i++)
			{
				rows[i].ID = i + 1;
			}
			return rows;
		}

		/// <summary>
		/// Fills the web applications from the stored tiles, in the professional or consumer
		/// order; false when none are stored.
		/// </summary>
		bool GetJsonData()
		{
			// A missing key gives null, and whitespace-only text is not parsed. Both, like an
			// empty array, end in false with _webApplications untouched.
			var json = Preferences.Get(KEY_WEB_APPLICATIONS, (string)null);
			var stored = string.IsNullOrWhiteSpace(json) ? null : JsonConvert.DeserializeObject<List<WebApplication>>(json);
			if (stored == null || stored.Count == 0)
			{
				return false;
			}
			// Appends to whatever _webApplications already holds. OrderBy is stable, so tiles with
			// equal ordinals keep their stored order: professional ordinals 2, 1, 2 put the 1
			// first and then the two 2s as stored.
			_webApplications.AddRange(IsProfessional ? stored.OrderBy(wa => wa.OrdinalProfessional) : stored.OrderBy(wa => wa.OrdinalConsumer));
			return true;
		}

		/// <summary>
		/// Asks the validation service whether the device holds ad-free; false when no answer
		/// came. An expired subscription keeps its date so that CheckAdFree can tell of it.
		/// </summary>
		async Task<bool> ValidateUUIDAdFree(string uuid)
		{
			// A new CancellationToken can never be cancelled, so the wait lasts as long as
			// HttpRequest takes. After ConfigureAwait(false) the property writes below may run on
			// a thread-pool thread.
			var json = await BaseApi.Current.HttpRequest(UrlBuilder.Validation(Constants.VALIDATION_SERVICE_AD_FREE, uuid), new System.Threading.CancellationToken()).ConfigureAwait(false);
			// Without an answer the ad-free values stay as they were.
			if (json == null)
			{
				return false;
			}

			var result = JObject.Parse(json);
			if (result.SafeGetValue<bool>("valid"))
			{
				IsAdFree = true;
				AdFreeExpiration = result.SafeGetValue<DateTime>("expiration");
				AdFreeProductId = result.SafeGetValue<string>("productId");
			}
			else if (IsAdFree)
			{
				// IsAdFree is cleared first and the saved date written back after, so the date
				// survives whatever the IsAdFree setter does. A device that was not ad-free and
				// gets an invalid answer changes nothing.
				var expiration = AdFreeExpiration;
				IsAdFree = false;
				AdFreeExpiration = expiration;
			}
			// True only says an answer arrived; callers read IsAdFree for the outcome.
			return true;
		}

		#region Store
		/// <summary>
		/// Keys of the values that the app keeps with TryGet and Set.
		/// </summary>
		public static class SettingsKeys
		{
			public const string LocationKey = "location";
			public const string PostCodeKey = "postcode";
			public const string IsDiscountCardShownKey = "isDiscountCardShown";
			public const string IsDiscountCardHidden = "isDiscountCardHidden";
			public const string IsSearchToBeLaunchedKey = "isSearchToBeLaunched";
			public const string HasFinishedIntroductionKey = "hasFinishedIntroduction";
		}

		/// <summary>
		/// For example, PostCodeKey is kept under "store_postcode". Remove and Exists add the same
		/// prefix, so callers always pass the bare key.
		/// </summary>
		static string StoreKey(string key) => "store_" + key;

		/// <summary>
		/// The stored value, or default when there is none or it cannot be read as T.
		/// </summary>
		public static T TryGet<T>(string key)
		{
			try
			{
				// Values are JSON text, so T must match the type given to Set. A string stored by
				// Set and read with TryGet<int> fails to parse and gives 0, the default for int.
				var json = Preferences.Get(StoreKey(key), (string)null);
				return json == null ? default(T) : JsonConvert.DeserializeObject<T>(json);
			}
			catch (JsonException)
			{
				return default(T);
			}
		}

		public static void Set<T>(string key, T value)
		{
			// Set(PostCodeKey, 12345) stores the text 12345, and a null value stores the text
			// null, so Exists then returns true while TryGet returns default.
			Preferences.Set(StoreKey(key), JsonConvert.SerializeObject(value));
		}

		public static void Remove(string key)
		{
			Preferences.Remove(StoreKey(key));
		}

		public static bool Exists(string key)
		{
			return Preferences.ContainsKey(StoreKey(key));
		}
		#endregion
	}
}
