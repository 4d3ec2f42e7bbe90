/*
 * Keeps the app's user settings in one lazily created Settings.Current instance backed by
 * Xamarin.Essentials Preferences. Values are read either straight from preference keys or from
 * SwitchSetting rows. Once attached, those rows hold the state and write it back under their own
 * Name. The class also builds the fixed catalogue of web applications, the chosen subset of them,
 * and the settings-screen rows grouped by section. It handles reset and logout, plus an ad-free
 * check that validates in the background and reports an expired subscription once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Xamarin.Essentials;
using ModernHttpClient;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using EltaTo.Interfaces;
using Utilities;

namespace EltaTo
{
	public partial class Settings : BaseViewModel
	{
		/// <summary>
		/// The review dialog is due when the stored open count equals this minus one, which is 4.
		/// AppOpenedCountForReview wraps any value above it back to 0.
		/// </summary>
		const int MAX_APP_OPEN_COUNT_FOR_REVIEW = 5;
		/// <summary>
		/// Built on the first read of AllWebApplications and kept for the life of the instance.
		/// </summary>
		List<WebApplication> _allWebApplications = null;
		#region properties
		// This is the Public access point for the Settings.
		// Use Settings.Current.PropertyName to access anything in this class.
		private static Settings _settings;
		/// <summary>
		/// Null until WebApplications is first read, and null again after ResetWebApplications,
		/// which makes the next read rebuild it.
		/// </summary>
		List<WebApplication> _webApplications = null;
		/// <summary>
		/// Built on the first read of ApplicationSettings. The section getters filter this field
		/// directly, so that read must happen before any of them is used.
		/// </summary>
		List<ApplicationSetting> _applicationSettings = null;
		const string KEY_IS_PROFESSIONAL = "preferpro";
		static readonly bool IsProfessionalDefault = false;

		const string KEY_IS_PROFESSIONAL_SET = "setpreferpro";
		static readonly bool IsProfessionalSetDefault = false;

		const string KEY_IS_AUTO_LOGIN = "autologin";
		static readonly bool IsAutoLoginDefault = false;

		const string KEY_PIN = "pinvalue";
		static readonly string PinValueDefault = null;

		const string KEY_IS_SAVING_SEARCH = "savedsearches";
		static readonly bool IsSavingSearchDefault = false;

		const string KEY_IS_SHARING_STATS = "sharestats";
		static readonly bool IsSharingStatsDefault = false;

		const string KEY_IS_AD_FREE = "adfree";
		static readonly bool IsAdFreeDefault = false;

		const string KEY_IS_SCREEN_SECURED = "is_screen_secured";
		static readonly bool IsScreenSecuredDefault = false;

		const string KEY_AD_FREE_EXPIRATION = "adfreeexpiration";
		const string KEY_AD_FREE_PRODUCTID = "adfreeproductid";

		bool _wasLoggedIn = false;
		bool _isLoggedIn = false;

		const string KEY_NOTIFICATION_TOKEN = "notificationToken";
		static readonly string NotificationTokenDefault = null;

		const string KEY_NOTIFICATION_SUBSCRIPTIONS = "notificationSubs";
		static readonly string NotificationSubScriptionsDefault = null;

		/// <summary>
		/// Must be set before ClearHistory, Logout, or CheckAdFree with an expired subscription,
		/// because those call through it without a null check.
		/// </summary>
		IContentManager _contentManager = null;

		public IContentManager ContentManager
		{
			get
			{
				return _contentManager;
			}
			set
			{
				_contentManager = value;
			}
		}

		/// <summary>
		/// These switches are attached through the private properties below. While one is null, its
		/// public bool reads false and ignores writes.
		/// </summary>
		SwitchSetting _professionalSetting;
		SwitchSetting _autologinSetting;
		SwitchSetting _pinProtectedSetting;
		SwitchSetting _savingSearchSetting;

		SwitchSetting _sharingStatsSetting;
		SwitchSetting _screenSecuredSetting;

		/// <summary>
		/// Cache for IsAdFree, where null means the preference has not been read yet.
		/// </summary>
		bool? _isAdFree = null;

		JObject _userDetail = null;
		Constants.NotificationPlatform _notificationPlatform;
		public bool HasUserDataChanged;
		TextSetting _versionSetting = null;

		const string KEY_HAS_REVIEWED = "hasReviewed";
		static readonly bool HasReviewedDefault = false;

		const string KEY_IGNORE_REVIEW = "ignoreReview";
		static readonly bool IsIgnoreReviewDefault = false;

		const string KEY_APP_OPENED_SINCE_REVIEW_DIALOG = "appOpenedCount";
		static readonly int AppOpenedCount = 0;

		const string KEY_APP_HAS_AD_TRACKING_REQUESTED = "appAdTrackingRequested";
		static readonly bool AdTrackingRequestedDefault = false;

		#endregion

		/// <summary>
		/// Created on the first read, and the same instance is returned on every later read.
		/// </summary>
		public static Settings Current
		{
			[System.Security.SecurityCritical]
			get
			{
				return _settings ?? (_settings = new Settings());
			}
		}

		#region UserInfo
		SwitchSetting ProfessionalSetting
		{
			get
			{
				return _professionalSetting;
			}
			set
			{
				_professionalSetting = value;
			}
		}

		/// <summary>
		/// Reads false when no switch is attached. A write goes through the switch, which also
		/// stores the value in preferences when the switch has a name.
		/// </summary>
		public bool IsProfessional
		{
			get
			{
				return ProfessionalSetting != null && ProfessionalSetting.Value;
			}
			set
			{
				if(ProfessionalSetting != null)
				{
					ProfessionalSetting.Value = value;
				}
			}
		}

		/// <summary>
		/// Read and written straight to preferences, independent of any switch, so this holds even
		/// before the settings rows exist.
		/// </summary>
		public bool IsProfessionalSet
		{
			get
			{
				return Preferences.Get(KEY_IS_PROFESSIONAL_SET, IsProfessionalSetDefault);
			}
			set
			{
				Preferences.Set(KEY_IS_PROFESSIONAL_SET, value);
			}
		}

		SwitchSetting AutoLoginSetting
		{
			get
			{
				return _autologinSetting;
			}
			set
			{
				_autologinSetting = value;
				// Attaching an auto-login switch sets the saving-search switch to false, if one is
				// attached. That also writes the saving-search preference when the switch is
				// named.
				if (SavingSearchSetting != null)
				{
					SavingSearchSetting.Value = false;
				}
			}
		}

		public bool IsAutoLogin
		{
			get
			{
				return (AutoLoginSetting != null && AutoLoginSetting.Value);
			}
			set
			{
				if(AutoLoginSetting != null)
				{
					AutoLoginSetting.Value = value;
				}
			}
		}

		SwitchSetting PinProtectedSetting
		{
			get
			{
				return _pinProtectedSetting;
			}
			set
			{
				_pinProtectedSetting = value;
				if (this._pinProtectedSetting != null)
				{
					// A newly attached PIN switch starts on exactly when a non-blank PIN is
					// stored, so it reflects the PIN rather than any stored switch value.
					_pinProtectedSetting.Value = (string.IsNullOrWhiteSpace(this.PinValue) == false);
				}
			}
		}

		/// <summary>
		/// There is no setter, because this state follows PinValue, which updates the switch
		/// whenever it is assigned.
		/// </summary>
		public bool IsPinProtected
		{
			get
			{
				return (PinProtectedSetting != null && PinProtectedSetting.Value);
			}

		}

		SwitchSetting SavingSearchSetting
		{
			get
			{
				return _savingSearchSetting;
			}
			set
			{
				_savingSearchSetting = value;
				if(this._savingSearchSetting != null)
				{
					// Starts from the stored choice.
					_savingSearchSetting.Value = Preferences.Get(KEY_IS_SAVING_SEARCH, IsSavingSearchDefault);
				}
			}
		}

		public bool IsSavingSearch
		{
			get
			{
				return SavingSearchSetting != null && SavingSearchSetting.Value;
			}
			set
			{
				if(SavingSearchSetting != null)
				{
					SavingSearchSetting.Value = value;
				}
			}
		}

		SwitchSetting SharingStatsSetting
		{
			get
			{
				return _sharingStatsSetting;
			}
			set
			{
				_sharingStatsSetting = value;
				// Attaching a new switch starts it from the stored choice.
				IsSharingStats = Preferences.Get(KEY_IS_SHARING_STATS, IsSharingStatsDefault);
			}
		}

		public bool IsSharingStats
		{
			get
			{
				return SharingStatsSetting != null && SharingStatsSetting.Value;
			}
			set
			{
				if (SharingStatsSetting != null)
				{
					SharingStatsSetting.Value = value;
				}
			}
		}

		public string NotificationToken
		{
			get
			{
				return Preferences.Get(KEY_NOTIFICATION_TOKEN, NotificationTokenDefault);
			}
			set
			{
				Preferences.Set(KEY_NOTIFICATION_TOKEN, value);
			}
		}

		/// <summary>
		/// Reads the preference directly; a null, empty or whitespace token counts as not set.
		/// </summary>
		public bool IsNotificationTokenSet
		{
			get
			{
				return (string.IsNullOrWhiteSpace(Preferences.Get(KEY_NOTIFICATION_TOKEN, NotificationTokenDefault)) == false);
			}
		}

		public List<string> NotificationSubscriptions
		{
			get
			{
				string jsondata = Preferences.Get(KEY_NOTIFICATION_SUBSCRIPTIONS, NotificationSubScriptionsDefault);
				// Stored as a JSON array, and a missing or blank value yields an empty list. Each
				// read deserializes a new list, so changes to the result persist only when the
				// list is assigned back.
				return string.IsNullOrWhiteSpace(jsondata) ? new List<string>() : JsonConvert.DeserializeObject<List<string>>(jsondata);
			}
			set
			{
				string jsondata = JsonConvert.SerializeObject(value);
				Preferences.Set(KEY_NOTIFICATION_SUBSCRIPTIONS, jsondata);
			}
		}

		SwitchSetting ScreenSecuredSetting
		{
			get
			{
				return _screenSecuredSetting;
			}
			set
			{
				_screenSecuredSetting = value;
				// As with SharingStatsSetting, the stored choice is pushed through
				// IsScreenSecured, so attaching null leaves nothing to update.
				IsScreenSecured = Preferences.Get(KEY_IS_SCREEN_SECURED, IsScreenSecuredDefault);
			}
		}

		public bool IsScreenSecured
		{
			get
			{
				return ScreenSecuredSetting != null && ScreenSecuredSetting.Value;
			}
			set
			{
				if (ScreenSecuredSetting != null)
				{
					ScreenSecuredSetting.Value = value;
				}
			}
		}

		public bool HasAdTrackingBeenRequested
		{
			get
			{
				return Preferences.Get(KEY_APP_HAS_AD_TRACKING_REQUESTED, AdTrackingRequestedDefault);
			}
			set
			{
				Preferences.Set(KEY_APP_HAS_AD_TRACKING_REQUESTED, value);
			}
		}

		public bool IsAdFree
		{
			get
			{
				// Preferences are read only on the first access, after which the cached value is
				// returned. The setter updates both the cache and the preference.
				if(_isAdFree == null)
				{
					_isAdFree = Preferences.Get(KEY_IS_AD_FREE, IsAdFreeDefault);
				}
				return _isAdFree.Value;
			}
			set
			{
				_isAdFree = value;
				Preferences.Set(KEY_IS_AD_FREE, value);

				// Turning ad-free off also resets the expiration to default(DateTime) and clears
				// the product id. HasAdFreeExpired then reads false until a new expiration is
				// stored.
				if(value == false)
				{
					Preferences.Set(KEY_AD_FREE_EXPIRATION, default(DateTime).ToBinary().ToString());
					Preferences.Set(KEY_AD_FREE_PRODUCTID, string.Empty);
				}
			}
		}

		public DateTime AdFreeExpiration
		{
			get
			{
				long binary = 0;
				// The expiration is stored as the string form of DateTime.ToBinary. If parsing
				// fails, binary stays 0 and FromBinary(0) gives default(DateTime), which is read
				// the same as never set.
				long.TryParse(Preferences.Get(KEY_AD_FREE_EXPIRATION, default(DateTime).ToBinary().ToString()), out binary);
				return DateTime.FromBinary(binary);
			}
			set
			{
				Preferences.Set(KEY_AD_FREE_EXPIRATION, value.ToBinary().ToString());
			}
		}

		public string AdFreeProductId
		{
			get
			{
				return Preferences.Get(KEY_AD_FREE_PRODUCTID, string.Empty);
			}
			set
			{
				Preferences.Set(KEY_AD_FREE_PRODUCTID, value);				
			}
		}

		public bool HasAdFreeExpired
		{
			get
			{
				// True only when ad-free is off and an expiration is still stored. CheckAdFree
				// resets the expiration after reporting it, so an expiry is reported once.
				return (IsAdFree == false && AdFreeExpiration != default(DateTime));
			}
		}

		public bool HasReviewed
		{
			get
			{
				return Preferences.Get(KEY_HAS_REVIEWED, HasReviewedDefault);
			}
			set
			{
				Preferences.Set(KEY_HAS_REVIEWED, value);
			}
		}

		public bool IgnoreAppReview
		{
			get
			{
				return Preferences.Get(KEY_IGNORE_REVIEW, IsIgnoreReviewDefault);
			}
			set
			{
				Preferences.Set(KEY_IGNORE_REVIEW, value);
			}
		}

		public int AppOpenedCountForReview
		{
			get
			{
				return Preferences.Get(KEY_APP_OPENED_SINCE_REVIEW_DIALOG, AppOpenedCount);
			}
			set
			{
				// For example, assigning 3 stores 3, assigning 5 stores 5, and assigning 6 stores
				// 0, restarting the count.
				Preferences.Set(KEY_APP_OPENED_SINCE_REVIEW_DIALOG, value > MAX_APP_OPEN_COUNT_FOR_REVIEW ? 0 : value);
			}
		}

		public bool ShouldShowReviewDialog
		{
			get
			{
				if (Preferences.Get(KEY_IGNORE_REVIEW, IsIgnoreReviewDefault) == false)
				{
					// The dialog is due on exactly one count value, 4 when the maximum is 5, and
					// never once ignoring is stored. HasReviewed is not consulted here.
					if (Preferences.Get(KEY_APP_OPENED_SINCE_REVIEW_DIALOG, AppOpenedCount) == (MAX_APP_OPEN_COUNT_FOR_REVIEW - 1))
					{
						return true;
					}
				}

				return false;
			}
		}

		public bool IsLoggedIn
		{
			get
			{
				// A UserId of 0 counts as logged in, while null or a negative value such as -1
				// does not. Because it derives from UserDetail, setting UserDetail to null logs
				// out.
				return (UserId != null && UserId >= 0);
			}
		}

		public JObject UserDetail
		{
			get
			{
				return _userDetail;
			}

			set
			{
				// Compares references, so assigning the same object again does nothing. A non-null
				// new value refreshes UserProfileId from its PROFID_OUT field.
				if(UserDetail != value)
				{
					_userDetail = value;

					if(UserDetail != null)
					{
						UserProfileId = UserDetail.SafeGetValue<int?>("PROFID_OUT");
					}	
				}
			}
		}

		public int? UserId
		{
			get
			{
				// Null when there is no UserDetail; otherwise it is whatever SafeGetValue returns
				// for DCUSERID_OUT.
				return UserDetail?.SafeGetValue<int?>("DCUSERID_OUT");
			}
		}

		public string UserGuid
		{
			get
			{
				// Uses its own literal key, with null as the default.
				return Preferences.Get("dcuserguid", (string)null);
			}
			set
			{
				Preferences.Set("dcuserguid", value);
			}
		}

		public Constants.NotificationPlatform NotificationPlatform
		{
			get
			{
				return _notificationPlatform;
			}
			set
			{
				_notificationPlatform = value;
			}
		}

		string _pinValue = null;
		public string PinValue
		{
			get
			{
				// A stored null leaves the cache null, so the preference is read again on every
				// access until a value is stored.
				if(_pinValue == null)
				{
					_pinValue = Preferences.Get(KEY_PIN, PinValueDefault);
				}
				return _pinValue;
			}
			set
			{
				// The preference is written only when the value differs from the stored one,
				// avoiding redundant writes.
				if(PinValue != value)
				{
					_pinValue = value;
					Preferences.Set(KEY_PIN, value);
				}
				// The PIN Lock switch shows whether a PIN is stored.
				if(_pinProtectedSetting != null)
				{
					_pinProtectedSetting.Value = (string.IsNullOrWhiteSpace(value) == false);
				}
			}
		}

		public void UpdateUserInfo()
		{
			if(this.UserDetail != null)
			{
				// Assigning the result back through the UserDetail setter re-reads the profile id
				// whenever the new reference differs from the old one.
				this.UserDetail = JObject.FromObject(this.UserDetail);  // signal change for login
			}
			else
			{ 
				this.UserDetail = null;
			}
		}

		#endregion

		#region WebApplications
		public List<WebApplication> AllWebApplications
		{
			get
			{
				if (this._allWebApplications == null)
				{
					// Each of the 21 TYPE_OF_WEBAPP members appears once, with its Id taken from
					// the enum. List order differs from enum order (DrugsClass follows
					// DrugsCondition), so look entries up by Id rather than by position.
					this._allWebApplications = new List<WebApplication>{
							new WebApplication{ Id = (int)Constants.TYPE_OF_WEBAPP.Dosage, Name = "drugs_dosage_az", Description = "Dosages", IsAppSpecific = false},
							new WebApplication{ Id = (int)Constants.TYPE_OF_WEBAPP.DrugsAZ, Name = "drugs_A_Z", Description = "All Drugs", IsAppSpecific = false},
							new WebApplication{ Id = (int)Constants.TYPE_OF_WEBAPP.DrugsCondition, Name = "drugs_conditions_list", Description = "By Condition", IsAppSpecific = false},
							new WebApplication{ Id = (int)Constants.TYPE_OF_WEBAPP.DrugsClass, Name = "drugs_drug_class_list", Description = "By Drug Class", IsAppSpecific = false},
							new WebApplication{ Id = (int)Constants.TYPE_OF_WEBAPP.FdaAlerts, Name = "drugs_fda_alerts", Description = "FDA Alerts", IsAppSpecific = false},
							new WebApplication{ Id = (int)Constants.TYPE_OF_WEBAPP.FdaMonographs, Name = "fda_pi_az", Description = "FDA Monographs", IsAppSpecific = false},
							new WebApplication{ Id = (int)Constants.TYPE_OF_WEBAPP.HealthProfessionals, Name = "drugs_pro_article_az", Description = "MedNews & Articles", IsAppSpecific = false },
							new WebApplication{ Id = (int)Constants.TYPE_OF_WEBAPP.ResourceList, Name = "resource_list", Description = "InDepth", IsAppSpecific = false},
							new WebApplication{ Id = (int)Constants.TYPE_OF_WEBAPP.InteractionsConsumer, Name = "drug_interactions_consumer", Description = "Interactions Checker", IsAppSpecific = false},
							new WebApplication{ Id = (int)Constants.TYPE_OF_WEBAPP.InteractionsPro, Name = "drug_interactions", Description = "Interactions Checker", IsAppSpecific = false},
							new WebApplication{ Id = (int)Constants.TYPE_OF_WEBAPP.MyMedList, Name = "search_my_meds", Description = "Med Notes", IsAppSpecific = true},
							new WebApplication{ Id = (int)Constants.TYPE_OF_WEBAPP.PhoneticSearch, Name = "drugs_phonetic_search", Description = string.Format("Phonetically\nSpelled{0}{0}Product Name", System.Environment.NewLine), IsAppSpecific = false},
							new WebApplication{ Id = (int)Constants.TYPE_OF_WEBAPP.PillId, Name = "drugs_imprint_search", Description = "Pill Identifier", IsAppSpecific = false},
							new WebApplication{ Id = (int)Constants.TYPE_OF_WEBAPP.Pregnancy, Name = "drugs_pregnancy", Description = "Pregnancy", IsAppSpecific = false},
							new WebApplication{ Id = (int)Constants.TYPE_OF_WEBAPP.PriceGuide, Name = "drugs_price_guide", Description = "Price Guide", IsAppSpecific = false},
							new WebApplication{ Id = (int)Constants.TYPE_OF_WEBAPP.SideFX, Name = "drugs_sfx_az", Description = "Side Effects", IsAppSpecific = true},
							new WebApplication{ Id = (int)Constants.TYPE_OF_WEBAPP.Questions, Name = "drugs_symptom_checker_consumer", Description = "Symptom Checker", IsAppSpecific = true},
							new WebApplication{ Id = (int)Constants.TYPE_OF_WEBAPP.SymptomChecker, Name = "sec_questions", Description = "Question-Driven Symptom Checker", IsAppSpecific = true},
							new WebApplication{ Id = (int)Constants.TYPE_OF_WEBAPP.RemoveAds, Name = "remove_ads", Description = "Remove Ads", IsAppSpecific = true},
							new WebApplication{ Id = (int)Constants.TYPE_OF_WEBAPP.DiscountCard, Name = "drug_discount_card", Description = "Discount Card", IsAppSpecific = true},
							new WebApplication{ Id = (int)Constants.TYPE_OF_WEBAPP.CompareDrug, Name = "drugs_compare", Description = "Compare Drugs", IsAppSpecific = true}
					};
				}

				return this._allWebApplications;
			}
		}

		public List<WebApplication> WebApplications
		{
			get
			{
				if (this._webApplications == null)
				{
					this._webApplications = new List<WebApplication>();
					// When GetJsonData returns false, five entries are added by Id from
					// AllWebApplications. When it returns true, the list is left as GetJsonData
					// leaves it.
					if (GetJsonData() == false)
					{
						this._webApplications.Add(this.AllWebApplications.FirstOrDefault(wa => wa.Id == (int)Constants.TYPE_OF_WEBAPP.Dosage));
						this._webApplications.Add(this.AllWebApplications.FirstOrDefault(wa => wa.Id == (int)Constants.TYPE_OF_WEBAPP.DrugsAZ));
						this._webApplications.Add(this.AllWebApplications.FirstOrDefault(wa => wa.Id == (int)Constants.TYPE_OF_WEBAPP.DrugsCondition));
						this._webApplications.Add(this.AllWebApplications.FirstOrDefault(wa => wa.Id == (int)Constants.TYPE_OF_WEBAPP.FdaMonographs));
						this._webApplications.Add(this.AllWebApplications.FirstOrDefault(wa => wa.Id == (int)Constants.TYPE_OF_WEBAPP.InteractionsConsumer));
					}
				}

				return this._webApplications;
			}
		}

		public void ResetWebApplications()
		{
			this._webApplications = null;
		}

		public TextSetting VersionSetting
		{
			get
			{
				return _versionSetting;
			}
			set
			{
				_versionSetting = value;
				// Reading ApplicationSettings here builds the list if needed. When this runs from
				// inside that getter, the field is already assigned, so the call does not recurse.
				// The version text is then copied into the ReportProblem and SubmitEventLog rows
				// when they exist.
				if (ApplicationSettings != null)
				{
					var value_one_setting = _applicationSettings.FirstOrDefault(als => als.PropertyType == SettingProperty.ReportProblem) as TextSetting;
					if (value_one_setting != null)
					{
						value_one_setting.Value = value.Value;
					}
					value_one_setting = _applicationSettings.FirstOrDefault(als => als.PropertyType == SettingProperty.SubmitEventLog) as TextSetting;
					if (value_one_setting != null)
					{
						value_one_setting.Value = value.Value;
					}
				}
			}
		}

		#endregion

		public List<ApplicationSetting> ApplicationSettings
		{
			get
			{
				if (this._applicationSettings == null)
				{
					// Every row first; the loops below then put them in section order.
					this._applicationSettings = CreateApplicationSettings();
					int created = this._applicationSettings.Count;

					// Copies the version text into the feedback rows.
					this.VersionSetting = _versionSetting;

					// Section getters filter this same list, so each section's rows are appended
					// in turn and the unordered ones removed after.
					this.Upgradesettings.ForEach(usv => this._applicationSettings.Add(usv));
					this.ProfileSettings.ForEach(usv => this._applicationSettings.Add(usv));
					this.FeedBacksettings.ForEach(usv => this._applicationSettings.Add(usv));
					this.AboutSettings.ForEach(usv => this._applicationSettings.Add(usv));
					// Example: 6 created rows grow to 12 after appending, and removing the first 6
					// leaves them in Upgrades, Account, Feedback, About order. Each section keeps
					// its created order, and every row survives exactly once because it has one of
					// the four section types.
					this._applicationSettings.RemoveRange(0, created);
				}

				return this._applicationSettings;
			}
		}

		const int SUPPRESSED_TITLES = -1;

		public List<ApplicationSetting> FeedBacksettings
		{
			get
			{
				// Each section getter returns a new list filtered from _applicationSettings in its
				// current order.
				return this._applicationSettings.FindAll(as_ => as_.SectionType == SettingsSectionType.Feedback);
			}
		}

		public List<ApplicationSetting> ProfileSettings
		{
			get
			{
				return this._applicationSettings.FindAll(us_ => us_.SectionType == SettingsSectionType.Account);
			}
		}

		public List<ApplicationSetting> AboutSettings
		{
			get
			{				
				return this._applicationSettings.FindAll(as_ => as_.SectionType == SettingsSectionType.About);
			}
		}

		public List<ApplicationSetting> Upgradesettings
		{
			get
			{
				return this._applicationSettings.FindAll(us_ => us_.SectionType == SettingsSectionType.Upgrades);
			}
		}

		#region Sucessful setters
		public void Reset()
		{
			// Switch-backed values change only while their switch is attached. The PIN, ad-free
			// state, notification data and open count are left as they are.
			this.IsProfessional = Settings.IsProfessionalDefault;
			this.IsProfessionalSet = Settings.IsProfessionalSetDefault;
			this.IsAutoLogin = false;
			this.IsSavingSearch = false;
			this.IsSharingStats = false;
			this.IsScreenSecured = false;
			this.HasReviewed = false;
			this.IgnoreAppReview = false;
		}

		public void Login()
		{
			// Acts only when logged in, with auto-login off and at least one stored subscription.
			// It then replaces the first stored entry, reading, changing and assigning the list
			// back because each read returns a new list.
			if(this.IsLoggedIn == true && this.IsAutoLogin == false && this.NotificationSubscriptions.Count > 0)
			{
				var subs = this.NotificationSubscriptions;
				subs[0] = "Android";
				this.NotificationSubscriptions = subs;
			}
		}

		public void Logout()
		{
			// Reset runs first, then clearing UserDetail makes IsLoggedIn false, and finally
			// history is cleared through the content manager.
			this.Reset();
			this.UserDetail = null;
			this.ClearHistory();
		}

		public void ClearHistory()
		{
			_contentManager.AppService.ClearHistory();
		}

		public void CheckAdFree()
		{
			// The task is started without awaiting, so the expiry check below runs at once on the
			// stored state. Only a false validation result schedules a retry after 3 seconds, up
			// to 3 retries and 4 calls in all. An exception is logged and ends the retries,
			// because shouldRetry stays false.
			Task.Factory.StartNew(async() =>
									{
										bool shouldRetry = false;
										try
										{
											shouldRetry = !(await ValidateUUIDAdFree(DcUuid.GetUuid()));
										}
										catch(Exception exp)
										{
											Logger.Log("Error validating ad free", exp);
										}

										for(int i = 0; i < 3; ++i)
										{
											if(shouldRetry)
											{
												await Task.Delay(3000);
												shouldRetry = false;
												try
												{
													shouldRetry = !(await ValidateUUIDAdFree(DcUuid.GetUuid()));
												}
												catch(Exception exp)
												{
													Logger.Log("Error validating ad free", exp);
												}
											}
											else
											{
												// Setting i to 3 ends the loop as soon as a
												// validation succeeds.
												i = 3;
											}
										}
									});

			bool hasExpired = HasAdFreeExpired;
			if(hasExpired)
			{
				// The old expiration is kept for the message, then cleared so HasAdFreeExpired
				// reads false on later checks.
				DateTime adFreeExpiration = AdFreeExpiration;
				AdFreeExpiration = default(DateTime);

				_contentManager.AlertManager.ShowDialog<object>(
					null,
					"My Drugs Ad Free Subscription",
					string.Format("Your Ad Free Subscription has expired at {0} on {1}.{2}{2}Thank you for your support of My Drugs.", adFreeExpiration.ToShortTimeString(), adFreeExpiration.ToShortDateString(), Environment.NewLine),
					"Ok");
			}
		}
		#endregion

		/// <summary>
		/// Base for the settings-screen rows. Every subclass implements CreateCopy with
		/// MemberwiseClone, a shallow copy that shares referenced objects with the original.
		/// </summary>
		public abstract class ApplicationSetting
		{
			SettingsSectionType _sectionType;
			string _description;
			bool _requiresLogin;
			bool _isHideForAnonymous;
			bool _isHideForAuthenticated;
			SettingProperty _propertyType;
			string _name;

			public const string KEEP_SCREEN_LOCK_NAME = "keepscreenlock";
			public const string IS_PREMIUM_ENABLED_NAME = "premiumenabled";
			public const string IS_LOCKED_NAME = "pinprotected";
			public const string IS_NOTIFICATION_NAME = "notifications";

			public abstract ApplicationSetting CreateCopy();

			/// <summary>
			/// The preference key of a switch; a row without one is named by its description.
			/// </summary>
			public string Name
			{
				get { return _name ?? Description; }
				set { _name = value; }
			}

			/// <summary>
			/// True only when a name was set explicitly, not when Name falls back to Description.
			/// </summary>
			protected bool HasName => _name != null;

			/// <summary>
			/// The row's number in the settings list.
			/// </summary>
			public int ID { get; set; }

			public string DisplayName => Description;

			public string GetOnOffString(bool isOn) => isOn ? "On" : "Off";

			/// <summary>
			/// Rows without an on/off state have nothing to change.
			/// </summary>
			public virtual void OnSelected(bool isSelected) { }

			public virtual SettingsSectionType SectionType
			{
				get
				{
					return _sectionType;
				}
				set
				{
					_sectionType = value;
				}
			}

			public virtual string Description
			{
				get
				{
					return _description;
				}
				set
				{
					_description = value;
				}
			}

			public virtual bool RequiresLogin
			{
				get
				{
					return _requiresLogin;
				}
				set
				{
					_requiresLogin = value;
				}
			}

			public virtual bool IsHideForAnonymous
			{
				get
				{
					return _isHideForAnonymous;
				}
				set
				{
					_isHideForAnonymous = value;
				}
			}

			public virtual bool IsHideForAuthenticated
			{
				get
				{
					return _isHideForAuthenticated;
				}
				set
				{
					_isHideForAuthenticated = value;
				}
			}

			public virtual SettingProperty PropertyType
			{
				get
				{
					return _propertyType;
				}
				set
				{
					_propertyType = value;
				}
			}
		}

		public class LinkSetting : ApplicationSetting
		{
			string _value;

			public string Value
			{
				get
				{
					return _value;
				}
				set
				{
					_value = value;
				}
			}

			public override ApplicationSetting CreateCopy()
			{
				return (ApplicationSetting)this.MemberwiseClone();
			}
		}

		public class TextSetting : ApplicationSetting
		{
			string _value;
			SettingAction _action;

			public string Value
			{
				get
				{
					return _value;
				}
				set
				{
					_value = value;
				}
			}

			public SettingAction Action
			{
				get
				{
					return _action;
				}
				set
				{
					_action = value;
				}
			}

			public override ApplicationSetting CreateCopy()
			{
				return (ApplicationSetting)this.MemberwiseClone();
			}
		}

		public class SwitchSetting : ApplicationSetting
		{
			bool _value;

			public bool Value
			{
				get
				{
					return _value;
				}
				set
				{
					_value = value;
					// A named switch keeps its state in the preferences.
					if (HasName)
					{
						Preferences.Set(Name, value);
					}
				}
			}

			public bool IsEnabled => Value;

			/// <summary>
			/// Selecting a switch row sets its value, which also persists it when the switch is
			/// named.
			/// </summary>
			public override void OnSelected(bool isSelected)
			{
				Value = isSelected;
			}

			public override ApplicationSetting CreateCopy()
			{
				return (ApplicationSetting)this.MemberwiseClone();
			}
		}

		public enum SettingAction
		{
			None,
			ClearHistory,
			Logout,
			SendTransactions,
			NotificationSetup
		}

		/// <summary>
		/// Identifies a row, and VersionSetting finds the two feedback rows it fills by
		/// ReportProblem and SubmitEventLog.
		/// </summary>
		public enum SettingProperty
		{
			IsProfessional,
			IsAutoLogin,
			IsPinProtected,
			IsSavingSearch,
			IsSharingStats,
			ReportProblem,
			MakeSuggestion,
			RateReview,
			SubmitEventLog,
			IsScreenSecured
		}

		/// <summary>
		/// ApplicationSettings orders rows by these sections as Upgrades, Account, Feedback, About,
		/// not in declaration order.
		/// </summary>
		public enum SettingsSectionType
		{
			Account,
			Upgrades,
			Feedback,
			About
		}

		public enum UpgradeSectionType
		{
			Upgrades,
			Purchases
		}
	}
}
