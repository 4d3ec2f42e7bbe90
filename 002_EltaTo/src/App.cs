/*
 * Declares a marker attribute, a base view model and the app's shared constants. BaseViewModel
 * raises PropertyChanged on request and exposes the single Settings instance to every view model.
 * Constants holds the server paths, product ids, web-app ids and formatting templates that
 * Settings and other code read by name.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Newtonsoft.Json.Linq;

using EltaTo.Interfaces;
using EltaTo.Models;
using Utilities;

/// <summary>
/// Only declares two public flags and has no behaviour of its own.
/// </summary>
public sealed class PreserveAttribute : Attribute
{
	public bool AllMembers;
	public bool Conditional;
}

namespace EltaTo
{
	/// <summary>
	/// Gives view models property-change notification and a shortcut to the shared settings.
	/// </summary>
	public class BaseViewModel : INotifyPropertyChanged
	{
		/// <summary>
		/// Returns Settings.Current, which is created on first use and shared afterwards.
		/// </summary>
		public Settings Settings
		{
			get
			{
				return Settings.Current;
			}
		}

		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Because of CallerMemberName, a call with no argument from inside a property setter
		/// passes that property's name. With no subscribers, nothing is raised.
		/// </summary>
		public void OnPropertyChanged([CallerMemberName] string name = "")
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
		}
	}

	public static class Constants
	{
		public const string BASE_URL = "www.medref.example";
		public const string URL_APP_CONFIG = "/api/config/dcuber/";
		public const string APP_SERVER_VERSION = "3";
		public const string APP_CACHE_FILE_PREFIX = "com.drugs.app.";
		public const string APPLICATION_ID = "com.drugs.app";
		public const string APP_DOMAIN = ".medref.example";
		public const string MED_NOTES_EXCLUSION = "(.*/mednotes/ping)|(.*/mednotes/form.*)|(.*/mednotes/api.*)";
		public const string APP_WEBVIEW_REDIRECT_PARAM = "nexturl";
		public const string APP_DATABASE_NAME = "eltato.db";
		public const string APP_UPGRADE_URL = "eltato://upgrade";
		public const string APP_DISCOUNT_CARD_URL = "/discount-card";
		public const int APP_WEBVIEW_TIMEOUT = 600;
		public const string APP_AUTHENTICATION_CALLBACK_SCHEME = "dcuber";
		public const int DEFAULT_AUTOCOMPLETE_DELAY = 200;
		public const int DEFAULT_ANALYTICS_DISPATCH = 20;
		public const string PRODUCT_ID_ADD_FREE_PREFIX = "com.drugs.app.adfree.";
		public static readonly ReadOnlyCollection<string> NOTIFICATION_TOPICS;

		public const string PRODUCT_ID_IOS_AD_FREE_1WEEK = "com.drugs.app.adfree.nonrenewingsubscription.duration1week";
		public const string PRODUCT_ID_IOS_AD_FREE_1YEAR = "com.drugs.app.adfree.nonrenewingsubscription.duration1year";
		public const string PRODUCT_ID_IOS_AD_FREE_3MONTHS = "com.drugs.app.adfree.nonrenewingsubscription.duration3month";

		public const string PRODUCT_ID_ANDROID_AD_FREE_1WEEK = "com.drugs.app.adfree.subscription.duration1week";
		public const string PRODUCT_ID_ANDROID_AD_FREE_1YEAR = "com.drugs.app.adfree.subscription.duration1year";
		public const string PRODUCT_ID_ANDROID_AD_FREE_1YEAR_0099 = "com.drugs.app.adfree.subscription.duration1year.0099";
		public const string PRODUCT_ID_ANDROID_AD_FREE_3MONTHS = "com.drugs.app.adfree.subscription.duration3month";

		public const string VALIDATION_SERVICE_AD_FREE = "adfree";

		public enum NotificationPlatform { GCM, FCM };

		/// <summary>
		/// These numbers are the Ids stored in Settings.AllWebApplications, and entries there are
		/// looked up by them.
		/// </summary>
		public enum TYPE_OF_WEBAPP : int
		{
			Dosage = 1,
			DrugsAZ = 2,
			DrugsCondition = 3,
			FdaAlerts = 4,
			FdaMonographs = 5,
			HealthProfessionals = 6,
			ResourceList = 7,
			InteractionsConsumer = 8,
			InteractionsPro = 9,
			MyMedList = 10,
			PhoneticSearch = 11,
			PillId = 12,
			Pregnancy = 13,
			PriceGuide = 14,
			SideFX = 15,
			Questions = 16,
			SymptomChecker = 17,
			RemoveAds = 18,
			DrugsClass = 19,
			DiscountCard = 20,
			CompareDrug = 21
		}

		/// <summary>
		/// This is a string.Format template in which doubled braces become literal braces, {0} is
		/// the event name and {1} the detail value. For example, formatting with "refresh" and "1"
		/// yields document.dispatchEvent(new CustomEvent('refresh', {detail: {value: '1'}})) inside
		/// the try, and the catch keeps a script error from surfacing in the page.
		/// </summary>
		public const string WEBVIEW_FUNCTION_TRIGGER_EVENT = "try{{document.dispatchEvent(new CustomEvent('{0}', {{detail: {{value: '{1}'}}}}));}}catch(exp){{}}";
		/// <summary>
		/// Multiply kilometres by this factor, so 10 km gives 6.21371192 miles.
		/// </summary>
		public const double KM_TO_MILES = 0.621371192;
		public const int APP_MAX_LOG_STACK = 70;
		public const string APP_LOG_NAME = "app.log";
		public const int DEFAULT_LOG_DELAY = 5000;
	}
}
