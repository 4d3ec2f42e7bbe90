// Plain stand-in of the Google Analytics iOS binding and of Microsoft.AppCenter (Analytics, Crashes) for running EltaTo
// off-device: records what they are sent in public lists, sends nothing.
using System;
using System.Collections.Generic;
using System.Linq;
using Foundation;

namespace Google.Analytics
{
	public static class GaiConstants
	{
		public const string ScreenName = "&cd";
		public const string UserId = "&uid";
		public const string ClientId = "&cid";
	}

	public interface ITracker
	{
		void Set(string parameterName, string value);
		void Send(NSDictionary parameters);
		void SetAllowIdfaCollection(bool allow);
	}

	/// <summary>Keeps the fields set on it and, as GA does, adds them to every hit it sends.</summary>
	public class Tracker : NSObject, ITracker
	{
		readonly Dictionary<string, string> _fields = new Dictionary<string, string>();

		public bool AllowIdfaCollection { get; private set; }
		/// <summary>Every hit sent, oldest first: its fields by GA parameter name (&amp;t, &amp;ec, &amp;cd ...).</summary>
		public List<Dictionary<string, string>> SentHits { get; } = new List<Dictionary<string, string>>();

		public void Set(string parameterName, string value) { lock (_fields) _fields[parameterName] = value; }
		public void SetAllowIdfaCollection(bool allow) => AllowIdfaCollection = allow;

		/// <summary>
		/// Unlike Google Analytics, nothing is queued or dispatched: the hit is only appended to
		/// SentHits, and a parameter passed here overrides a field of the same name set earlier
		/// through Set.
		/// </summary>
		public void Send(NSDictionary parameters)
		{
			lock (_fields)
			{
				var hit = new Dictionary<string, string>(_fields);
				foreach (var p in parameters)
					hit[p.Key.ToString()] = p.Value?.ToString();
				lock (SentHits)
					SentHits.Add(hit);
			}
		}
	}

	public class Gai : NSObject
	{
		public static Gai SharedInstance { get; } = new Gai();

		public ITracker DefaultTracker { get; set; } = new Tracker();
		/// <summary>
		/// DispatchInterval and DryRun are stored but read nowhere in this stub; in Google
		/// Analytics they set how often hits are sent and whether hits are sent at all.
		/// </summary>
		public double DispatchInterval { get; set; }
		public bool DryRun { get; set; }
	}

	public class DictionaryBuilder : NSObject
	{
		readonly NSMutableDictionary _fields = new NSMutableDictionary();

		DictionaryBuilder Put(string key, string value)
		{
			if (value != null)
				_fields[key] = new NSString(value);
			return this;
		}

		public static DictionaryBuilder CreateEvent(string category, string action, string label, NSNumber value) =>
			new DictionaryBuilder().Put("&t", "event").Put("&ec", category).Put("&ea", action).Put("&el", label).Put("&ev", value?.ToString());

		public static DictionaryBuilder CreateScreenView() => new DictionaryBuilder().Put("&t", "screenview");

		public static DictionaryBuilder CreateException(string exceptionDescription, NSNumber fatal) =>
			new DictionaryBuilder().Put("&t", "exception").Put("&exd", exceptionDescription).Put("&exf", fatal == null ? null : fatal.BoolValue ? "1" : "0");

		public NSMutableDictionary Build()
		{
			var copy = new NSMutableDictionary();
			foreach (var f in _fields)
				copy[f.Key] = f.Value;
			return copy;
		}
	}
}

namespace Microsoft.AppCenter
{
	public static class AppCenter
	{
		public static bool Configured { get; private set; }
		/// <summary>
		/// The secret and the services are ignored and no service is started; only Configured turns
		/// true.
		/// </summary>
		public static void Start(string appSecret, params Type[] services) => Configured = true;
	}
}

namespace Microsoft.AppCenter.Analytics
{
	public static class Analytics
	{
		/// <summary>Every event tracked, oldest first.</summary>
		public static List<(string Name, IDictionary<string, string> Properties)> TrackedEvents { get; } = new List<(string, IDictionary<string, string>)>();

		public static void TrackEvent(string name, IDictionary<string, string> properties = null)
		{
			lock (TrackedEvents)
				TrackedEvents.Add((name, properties == null ? null : new Dictionary<string, string>(properties)));
		}
	}
}

namespace Microsoft.AppCenter.Crashes
{
	public static class Crashes
	{
		/// <summary>Every error tracked, oldest first.</summary>
		public static List<(Exception Exception, IDictionary<string, string> Properties)> TrackedErrors { get; } = new List<(Exception, IDictionary<string, string>)>();

		public static void TrackError(Exception exception, IDictionary<string, string> properties = null)
		{
			lock (TrackedErrors)
				TrackedErrors.Add((exception, properties == null ? null : new Dictionary<string, string>(properties)));
		}
	}
}
