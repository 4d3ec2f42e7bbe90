// Plain stand-in of Apple's UserNotifications for running EltaTo off-device: keeps the pending requests, delivers nothing.
using System;
using System.Collections.Generic;
using System.Linq;
using Foundation;

namespace UserNotifications
{
	[Flags]
	public enum UNAuthorizationOptions : ulong { None = 0, Badge = 1, Sound = 2, Alert = 4 }

	public class UNNotificationSound : NSObject
	{
		public static UNNotificationSound Default { get; } = new UNNotificationSound();
	}

	public class UNNotificationContent : NSObject
	{
		public string Title { get; set; }
		public string Body { get; set; }
		public string CategoryIdentifier { get; set; }
		public UNNotificationSound Sound { get; set; }
	}

	public class UNMutableNotificationContent : UNNotificationContent
	{
	}

	public class UNNotificationTrigger : NSObject
	{
		public bool Repeats { get; protected set; }
	}

	public class UNCalendarNotificationTrigger : UNNotificationTrigger
	{
		public NSDateComponents DateComponents { get; private set; }

		public static UNCalendarNotificationTrigger CreateTrigger(NSDateComponents dateComponents, bool repeats) =>
			new UNCalendarNotificationTrigger { DateComponents = dateComponents, Repeats = repeats };

		/// <summary>The date the components name in the Gregorian calendar.</summary>
		public NSDate NextTriggerDate() => new NSCalendar(NSCalendarType.Gregorian).DateFromComponents(DateComponents);
	}

	public class UNNotificationRequest : NSObject
	{
		public string Identifier { get; private set; }
		public UNNotificationContent Content { get; private set; }
		public UNNotificationTrigger Trigger { get; private set; }

		public static UNNotificationRequest FromIdentifier(string identifier, UNNotificationContent content, UNNotificationTrigger trigger) =>
			new UNNotificationRequest { Identifier = identifier, Content = content, Trigger = trigger };
	}

	public class UNUserNotificationCenter : NSObject
	{
		readonly List<UNNotificationRequest> _pending = new List<UNNotificationRequest>();

		public static UNUserNotificationCenter Current { get; } = new UNUserNotificationCenter();

		/// <summary>There is no one to ask: permission counts as given.</summary>
		public void RequestAuthorization(UNAuthorizationOptions options, Action<bool, NSError> completionHandler) => completionHandler?.Invoke(true, null);

		/// <summary>A request replaces the pending one with the same identifier.</summary>
		public void AddNotificationRequest(UNNotificationRequest request, Action<NSError> completionHandler)
		{
			lock (_pending)
			{
				_pending.RemoveAll(r => r.Identifier == request.Identifier);
				_pending.Add(request);
			}
			// The handler runs at once on the calling thread, whereas the system may call it later
			// on a background thread. RequestAuthorization and GetPendingNotificationRequests
			// behave the same way.
			completionHandler?.Invoke(null);
		}

		public void RemovePendingNotificationRequests(string[] identifiers) { lock (_pending) _pending.RemoveAll(r => identifiers.Contains(r.Identifier)); }
		public void RemoveAllPendingNotificationRequests() { lock (_pending) _pending.Clear(); }
		public void GetPendingNotificationRequests(Action<UNNotificationRequest[]> completionHandler) { UNNotificationRequest[] copy; lock (_pending) copy = _pending.ToArray(); completionHandler(copy); }
	}
}
