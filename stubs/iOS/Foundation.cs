// Plain stand-in of Apple's Foundation for running EltaTo off-device: keeps state in memory, fetches nothing.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace Foundation
{
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface)]
	public class RegisterAttribute : Attribute
	{
		public RegisterAttribute() { }
		public RegisterAttribute(string name) { Name = name; }
		public RegisterAttribute(string name, bool isWrapper) { Name = name; IsWrapper = isWrapper; }
		public string Name { get; set; }
		public bool IsWrapper { get; set; }
	}

	[AttributeUsage(AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Constructor)]
	public class ExportAttribute : Attribute
	{
		public ExportAttribute() { }
		public ExportAttribute(string selector) { Selector = selector; }
		public string Selector { get; set; }
	}

	[AttributeUsage(AttributeTargets.Property)]
	public class OutletAttribute : Attribute
	{
		public OutletAttribute() { }
		public OutletAttribute(string name) { Name = name; }
		public string Name { get; set; }
	}

	[AttributeUsage(AttributeTargets.Method)]
	public class ActionAttribute : ExportAttribute
	{
		public ActionAttribute() { }
		public ActionAttribute(string selector) : base(selector) { }
	}

	[AttributeUsage(AttributeTargets.All)]
	public sealed class PreserveAttribute : Attribute
	{
		public bool AllMembers;
		public bool Conditional;
	}

	[Flags]
	public enum NSKeyValueObservingOptions { New = 1, Old = 2, Initial = 4, Prior = 8 }

	public class NSObject : IDisposable
	{
		readonly List<(NSObject Observer, string KeyPath, IntPtr Context)> _observers = new List<(NSObject, string, IntPtr)>();

		public NSObject() { }
		public NSObject(IntPtr handle) { Handle = handle; }

		public IntPtr Handle { get; protected set; }

		/// <summary>No run loop here: the action runs at once on the calling thread.</summary>
		public void InvokeOnMainThread(Action action) => action();
		/// <summary>
		/// Also runs the action before returning, whereas Xamarin.iOS queues it on the main loop
		/// and returns at once.
		/// </summary>
		public void BeginInvokeOnMainThread(Action action) => action();

		public static NSObject FromObject(object obj)
		{
			switch (obj)
			{
				// A null object gives null here, where Xamarin.iOS gives NSNull.Null.
				case null: return null;
				case NSObject o: return o;
				case string s: return new NSString(s);
				case bool b: return NSNumber.FromBoolean(b);
				case IConvertible c: return NSNumber.FromDouble(c.ToDouble(CultureInfo.InvariantCulture));
				default: throw new ArgumentException("Cannot wrap " + obj.GetType());
			}
		}

		/// <summary>
		/// The options are ignored: Initial sends no notification at once and Old or Prior are
		/// never reported, unlike KVO; observers hear only through DidChangeValue.
		/// </summary>
		public void AddObserver(NSObject observer, NSString keyPath, NSKeyValueObservingOptions options, IntPtr context) => _observers.Add((observer, keyPath, context));
		public void AddObserver(NSObject observer, string keyPath, NSKeyValueObservingOptions options, IntPtr context) => _observers.Add((observer, keyPath, context));
		public void RemoveObserver(NSObject observer, NSString keyPath) => RemoveObserver(observer, (string)keyPath);
		/// <summary>
		/// Removing an observer that was never added does nothing here, while Foundation raises an
		/// exception for it.
		/// </summary>
		public void RemoveObserver(NSObject observer, string keyPath) => _observers.RemoveAll(o => o.Observer == observer && o.KeyPath == keyPath);

		public virtual void ObserveValue(NSString keyPath, NSObject ofObject, NSDictionary change, IntPtr context) { }

		/// <summary>Tells the key-value observers of <paramref name="keyPath"/> its new value, as KVO does.</summary>
		protected void DidChangeValue(string keyPath, NSObject newValue)
		{
			foreach (var o in _observers.Where(o => o.KeyPath == keyPath).ToList())
				o.Observer.ObserveValue(new NSString(keyPath), this, new NSDictionary { ["new"] = newValue }, o.Context);
		}

		public override string ToString()
		{
			var name = GetType().GetCustomAttribute<RegisterAttribute>(false)?.Name ?? GetType().FullName.Replace('.', '_');
			return $"<{name}: 0x{RuntimeHelpersHash():x}>";
		}

		int RuntimeHelpersHash() => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing) { }
	}

	public class NSString : NSObject
	{
		readonly string _value;

		public NSString(string str) { _value = str; }

		public static implicit operator string(NSString str) => str?._value;
		public static explicit operator NSString(string str) => str == null ? null : new NSString(str);

		public override string ToString() => _value;
		public override bool Equals(object obj) => obj is NSString s && s._value == _value;
		public override int GetHashCode() => _value?.GetHashCode() ?? 0;
	}

	public class NSAttributedString : NSObject
	{
		public NSAttributedString(string str) { Value = str; }
		public string Value { get; }
		public override string ToString() => Value;
	}

	public class NSNumber : NSObject
	{
		/// <summary>
		/// Every number is held as a double, so an integer above 2^53 loses precision, unlike
		/// NSNumber, which keeps the integer kind.
		/// </summary>
		readonly double _value;

		NSNumber(double value) { _value = value; }

		public static NSNumber FromBoolean(bool value) => new NSNumber(value ? 1 : 0);
		public static NSNumber FromDouble(double value) => new NSNumber(value);

		public bool BoolValue => _value != 0;
		public float FloatValue => (float)_value;
		public double DoubleValue => _value;
		public override string ToString() => _value.ToString(CultureInfo.InvariantCulture);
	}

	public class NSData : NSObject
	{
		public NSData(byte[] bytes) { Bytes = bytes ?? new byte[0]; }
		public byte[] Bytes { get; }
	}

	public class NSDictionary : NSObject, IEnumerable<KeyValuePair<NSObject, NSObject>>
	{
		/// <summary>
		/// Keys are stored by their ToString text, so an NSString key "1" and an NSNumber key 1
		/// collide, unlike Foundation, which compares keys with isEqual.
		/// </summary>
		protected readonly Dictionary<string, NSObject> Items = new Dictionary<string, NSObject>();

		public NSObject this[string key]
		{
			get => Items.TryGetValue(key, out var v) ? v : null;
			// Setting works on a plain NSDictionary too, and a null value is kept; Xamarin.iOS
			// allows setting only on NSMutableDictionary and rejects null.
			set => Items[key] = value;
		}

		public NSObject this[NSObject key]
		{
			get => this[key.ToString()];
			set => this[key.ToString()] = value;
		}


		public IEnumerator<KeyValuePair<NSObject, NSObject>> GetEnumerator() =>
			Items.Select(i => new KeyValuePair<NSObject, NSObject>(new NSString(i.Key), i.Value)).GetEnumerator();
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
	}

	public class NSMutableDictionary : NSDictionary
	{
	}

	public struct NSRange
	{
		public nint Location, Length;
		public NSRange(nint start, nint len) { Location = start; Length = len; }
	}

	public class NSIndexPath : NSObject
	{
		public int Section { get; private set; }
		public int Row { get; private set; }
		public int Item => Row;

		public static NSIndexPath FromRowSection(nint row, nint section) => new NSIndexPath { Row = (int)row, Section = (int)section };
		public static NSIndexPath FromItemSection(nint item, nint section) => FromRowSection(item, section);
	}

	public class NSUrl : NSObject
	{
		public NSUrl(string urlString) { AbsoluteString = urlString; }

		/// <summary>Null where the string is not a URL, as in Foundation.</summary>
		public static NSUrl FromString(string s) => s != null && Uri.TryCreate(s, UriKind.Absolute, out _) ? new NSUrl(s) : null;

		public string AbsoluteString { get; }
		public string Host => Uri.TryCreate(AbsoluteString, UriKind.Absolute, out var u) ? u.Host : null;
		public override string ToString() => AbsoluteString;
	}

	public class NSUrlRequest : NSObject
	{
		public NSUrlRequest() { }
		public NSUrlRequest(NSUrl url) { Url = url; }
		public NSUrl Url { get; protected set; }
	}

	public class NSMutableUrlRequest : NSUrlRequest
	{
		public NSMutableUrlRequest() { }
		public NSMutableUrlRequest(NSUrl url) : base(url) { }
	}

	public class NSUrlResponse : NSObject
	{
		public NSUrlResponse(NSUrl url) { Url = url; }
		public NSUrl Url { get; }
		public override string ToString() => $"<{GetType().Name}: {Url}>";
	}

	public class NSHttpUrlResponse : NSUrlResponse
	{
		public NSHttpUrlResponse(NSUrl url, nint statusCode) : base(url) { StatusCode = statusCode; }
		public nint StatusCode { get; }
	}

	public class NSError : NSObject
	{
		public NSError() { }
		public NSError(NSString domain, nint code) { Domain = domain; Code = code; }
		public string Domain { get; }
		public nint Code { get; }
		public string LocalizedDescription => $"{Domain} error {Code}";
		public override string ToString() => LocalizedDescription;
	}

	public class NSBundle : NSObject
	{
		public static NSBundle MainBundle { get; } = new NSBundle();

		/// <summary>No string tables ship with the stand-in, so the key comes back, as iOS does for a missing key.</summary>
		public string LocalizedString(string key, string comment) => key;

		public string PathForResource(string name, string ofType)
		{
			var path = System.IO.Path.Combine(AppContext.BaseDirectory, string.IsNullOrEmpty(ofType) ? name : name + "." + ofType);
			return System.IO.File.Exists(path) ? path : null;
		}

		/// <summary>The version keys answer with the version of the running app's assembly.</summary>
		public NSDictionary InfoDictionary
		{
			get
			{
				var asm = Assembly.GetEntryAssembly() ?? typeof(NSBundle).Assembly;
				var version = asm.GetName().Version ?? new Version(1, 0);
				return new NSDictionary
				{
					["CFBundleShortVersionString"] = new NSString($"{version.Major}.{version.Minor}.{Math.Max(0, version.Build)}"),
					["CFBundleVersion"] = new NSString(version.ToString()),
					["CFBundleName"] = new NSString(asm.GetName().Name),
					["CFBundleIdentifier"] = new NSString(asm.GetName().Name),
				};
			}
		}

		public NSObject ObjectForInfoDictionary(string key) => InfoDictionary[key];
	}

	public class NSHttpCookie : NSObject
	{
		public NSHttpCookie(string name, string value, string path = "/", string domain = null)
		{
			Name = name;
			Value = value;
			Path = path;
			Domain = domain;
		}

		public string Name { get; }
		public string Value { get; }
		public string Path { get; }
		public string Domain { get; }
		public NSDate ExpiresDate { get; set; }
		public bool IsSecure { get; set; }
	}

	public class NSHttpCookieStorage : NSObject
	{
		readonly List<NSHttpCookie> _cookies = new List<NSHttpCookie>();

		public static NSHttpCookieStorage SharedStorage { get; } = new NSHttpCookieStorage();

		public NSHttpCookie[] Cookies { get { lock (_cookies) return _cookies.ToArray(); } }

		/// <summary>A cookie replaces the one of the same name, domain and path.</summary>
		public void SetCookie(NSHttpCookie cookie)
		{
			lock (_cookies)
			{
				_cookies.RemoveAll(c => c.Name == cookie.Name && c.Domain == cookie.Domain && c.Path == cookie.Path);
				_cookies.Add(cookie);
			}
		}

		public void DeleteCookie(NSHttpCookie cookie) { lock (_cookies) _cookies.Remove(cookie); }
	}

	public class NSUserDefaults : NSObject
	{
		/// <summary>
		/// Values live only in memory for the life of the process, so unlike NSUserDefaults nothing
		/// persists between runs and Synchronize saves nothing.
		/// </summary>
		readonly Dictionary<string, object> _values = new Dictionary<string, object>();

		public static NSUserDefaults StandardUserDefaults { get; } = new NSUserDefaults();

		public void SetString(string value, string defaultName) { lock (_values) _values[defaultName] = value; }
		public void SetBool(bool value, string defaultName) { lock (_values) _values[defaultName] = value; }
		/// <summary>
		/// A stored non-string value gives null, whereas stringForKey converts a stored number to
		/// its string.
		/// </summary>
		public string StringForKey(string defaultName) { lock (_values) return _values.TryGetValue(defaultName, out var v) ? v as string : null; }
		/// <summary>
		/// Only a stored bool reads as true here; Foundation's boolForKey also gives true for a
		/// stored string "YES" or a nonzero number.
		/// </summary>
		public bool BoolForKey(string defaultName) { lock (_values) return _values.TryGetValue(defaultName, out var v) && v is bool b && b; }
		public void RemoveObject(string defaultName) { lock (_values) _values.Remove(defaultName); }
		public bool Synchronize() => true;
	}

	public class NSDate : NSObject
	{
		public NSDate(DateTime utc) { Utc = utc; }
		public DateTime Utc { get; }

		public static NSDate Now => new NSDate(DateTime.UtcNow);
		public static explicit operator DateTime(NSDate d) => d.Utc;
		public static explicit operator NSDate(DateTime d) => new NSDate(d.ToUniversalTime());
		public override string ToString() => Utc.ToString("yyyy-MM-dd HH:mm:ss +0000", CultureInfo.InvariantCulture);
	}

	public class NSTimeZone : NSObject
	{
		NSTimeZone(TimeZoneInfo zone) { Zone = zone; }
		public TimeZoneInfo Zone { get; }

		public static NSTimeZone LocalTimeZone => new NSTimeZone(TimeZoneInfo.Local);
	}

	public enum NSCalendarType { Gregorian }

	[Flags]
	public enum NSCalendarUnit : ulong
	{
		Year = 4, Month = 8, Day = 16, Hour = 32, Minute = 64, Second = 128
	}

	/// <summary>Date parts; a part that was never set is <see cref="Undefined"/>, as NSDateComponentUndefined is.</summary>
	public class NSDateComponents : NSObject
	{
		public static readonly nint Undefined = nint.MaxValue;

		public NSTimeZone TimeZone { get; set; }
		public nint Year { get; set; } = Undefined;
		public nint Month { get; set; } = Undefined;
		public nint Day { get; set; } = Undefined;
		public nint Hour { get; set; } = Undefined;
		public nint Minute { get; set; } = Undefined;
		public nint Second { get; set; } = Undefined;
	}

	/// <summary>Gregorian arithmetic on real dates; missing parts count as the start of their range, as NSCalendar does.</summary>
	public class NSCalendar : NSObject
	{
		public NSCalendar(NSCalendarType type) { }

		public NSTimeZone TimeZone { get; set; } = NSTimeZone.LocalTimeZone;

		static long Part(nint value, long fallback) => value == NSDateComponents.Undefined ? fallback : value;

		public NSDate DateFromComponents(NSDateComponents comps)
		{
			var zone = (comps.TimeZone ?? TimeZone).Zone;
			// Parts beyond their range roll over (day 32 is the 1st of the next month), as in Foundation.
			var local = new DateTime((int)Part(comps.Year, 1), 1, 1, 0, 0, 0, DateTimeKind.Unspecified)
				.AddMonths((int)Part(comps.Month, 1) - 1)
				.AddDays(Part(comps.Day, 1) - 1)
				.AddHours(Part(comps.Hour, 0))
				.AddMinutes(Part(comps.Minute, 0))
				.AddSeconds(Part(comps.Second, 0));
			return new NSDate(TimeZoneInfo.ConvertTimeToUtc(local, zone));
		}

		public NSDateComponents Components(NSCalendarUnit unitFlags, NSDate fromDate)
		{
			var local = TimeZoneInfo.ConvertTimeFromUtc(fromDate.Utc, TimeZone.Zone);
			var c = new NSDateComponents();
			if (unitFlags.HasFlag(NSCalendarUnit.Year)) c.Year = local.Year;
			if (unitFlags.HasFlag(NSCalendarUnit.Month)) c.Month = local.Month;
			if (unitFlags.HasFlag(NSCalendarUnit.Day)) c.Day = local.Day;
			if (unitFlags.HasFlag(NSCalendarUnit.Hour)) c.Hour = local.Hour;
			if (unitFlags.HasFlag(NSCalendarUnit.Minute)) c.Minute = local.Minute;
			if (unitFlags.HasFlag(NSCalendarUnit.Second)) c.Second = local.Second;
			return c;
		}
	}
}
