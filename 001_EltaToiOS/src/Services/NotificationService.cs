/*
 * Schedules and cancels one-shot local notifications through UNUserNotificationCenter. Each
 * request id is the receipt value or the title, an underscore, and the firing date in the current
 * culture's short date form. Creating a notification therefore first removes any pending one with
 * the same id, and removal rebuilds that id. Firing times become Gregorian calendar components in
 * the local time zone for a non-repeating trigger. Every method except RemoveAllLocalNotifications
 * swallows its exceptions.
 */
using System;
using EltaTo.Interfaces;
using EltaTo.Models;
using Foundation;

using CoreFoundation;
using UIKit;
using UserNotifications;

using EltaTo.future;

namespace EltaTo.iOS.Services
{
	public class NotificationService : NSObject, INotificationService
	{
        #region Variables

        private static NotificationService _service = null;
        
        #endregion

        #region Properties

        public static NotificationService Current
        {
            // _service stays null in this class, so each read returns a new instance; all of them
            // work on the shared notification center.
            get { return _service ?? new NotificationService(); }
        }

        #endregion

        #region Initialization

        public void Initialize()
        {
            try
            {
                var options = UNAuthorizationOptions.Alert | UNAuthorizationOptions.Badge | UNAuthorizationOptions.Sound;  //alert sound and badge
                // The answer and any error are ignored, and scheduling below does not check the
                // permission.
                UNUserNotificationCenter.Current.RequestAuthorization(options, (succeess, err) => { });
            }
            catch { }
        }

        #endregion

        #region Methods

        public void CreateLocalNotification(TransactionReceipt receipt)
        {
            try
            {
                // Removes the earlier request with the same value and firing date, so rescheduling
                // replaces it instead of adding a duplicate.
                RemoveLocalNotification(receipt);

                var content = new UNMutableNotificationContent();
                content.Title = $"Renewal Alert: {receipt.Value}";

                string description = Html.TryParse(receipt.Description).Text;
                content.Body = $"{description}";

                NSCalendar gregorianCalendar = new NSCalendar(NSCalendarType.Gregorian);
                // Fires two days before expiry, e.g. an expiry of 10 June 09:00 gives 8 June
                // 09:00. No expiry (DateTime.MinValue) throws and is swallowed, so nothing is
                // scheduled.
                DateTime notificationDate = receipt.ExpirationDate.Subtract(TimeSpan.FromDays(2));

                // The DateTime's fields are taken as local time, whatever its Kind.
                var components = new NSDateComponents()
                {
                    TimeZone = NSTimeZone.LocalTimeZone,
                    Year = notificationDate.Year,
                    Month = notificationDate.Month,
                    Day = notificationDate.Day,
                    Hour = notificationDate.Hour,
                    Minute = notificationDate.Minute,
                    Second = notificationDate.Second
                };
                // The round trip through NSDate gives components that hold only the six units
                // below; the time zone is then set again.
                NSDate date = gregorianCalendar.DateFromComponents(components);

                components = gregorianCalendar.Components(NSCalendarUnit.Month |
                                                            NSCalendarUnit.Year |
                                                            NSCalendarUnit.Day |
                                                            NSCalendarUnit.Hour |
                                                            NSCalendarUnit.Minute |
                                                            NSCalendarUnit.Second,
                                                            date);
                components.TimeZone = NSTimeZone.LocalTimeZone;

                // Passing false makes the trigger fire once.
                var trigger = UNCalendarNotificationTrigger.CreateTrigger(components, false);

                content.CategoryIdentifier = "renewal";
                content.Sound = UNNotificationSound.Default;

                // The id holds the date but not the time, and the short date form depends on the
                // current culture. Removal must run under the same culture to match the id.
                string requestID = $"{receipt.Value}_{notificationDate:d}";

                UNUserNotificationCenter.Current.AddNotificationRequest(UNNotificationRequest.FromIdentifier(requestID, content, trigger), (err) => { });
            }
            catch { }
        }

        /// <summary>
        /// Follows the same steps as the receipt overload, but uses the caller's date as given,
        /// with no two-day shift, and the caller's category.
        /// </summary>
        public void CreateLocalNotification(string title, string description, DateTime notificationDate, string category)
        {
            try
            {
                // Any pending request with the same title on the same date is replaced.
                RemoveLocalNotification(title, notificationDate);

                var content = new UNMutableNotificationContent();
                content.Title = $"{title}";

                content.Body = Html.TryParse(description).Text;

                NSCalendar gregorianCalendar = new NSCalendar(NSCalendarType.Gregorian);

                var components = new NSDateComponents()
                {
                    TimeZone = NSTimeZone.LocalTimeZone,
                    Year = notificationDate.Year,
                    Month = notificationDate.Month,
                    Day = notificationDate.Day,
                    Hour = notificationDate.Hour,
                    Minute = notificationDate.Minute,
                    Second = notificationDate.Second
                };


                NSDate date = gregorianCalendar.DateFromComponents(components);

                components = gregorianCalendar.Components(NSCalendarUnit.Month |
                                                            NSCalendarUnit.Year |
                                                            NSCalendarUnit.Day |
                                                            NSCalendarUnit.Hour |
                                                            NSCalendarUnit.Minute |
                                                            NSCalendarUnit.Second,
                                                            date
                                                            );
                components.TimeZone = NSTimeZone.LocalTimeZone;


                var trigger = UNCalendarNotificationTrigger.CreateTrigger(components, false);

                content.CategoryIdentifier = category;
                content.Sound = UNNotificationSound.Default;

                string requestID = $"{title}_{notificationDate:d}";

                UNUserNotificationCenter.Current.AddNotificationRequest(UNNotificationRequest.FromIdentifier(requestID, content, trigger), (err) => { });
            }
            catch { }
        }

        /// <summary>
        /// Clears every pending request of the app, not only the ones made here; notifications
        /// already delivered stay.
        /// </summary>
        public void RemoveAllLocalNotifications()
        {
            // The requests above were added through the notification center, so they are removed
            // there.
            UNUserNotificationCenter.Current.RemoveAllPendingNotificationRequests();
        }

        public void RemoveLocalNotification(TransactionReceipt receipt)
        {
            try
            {
                DateTime? inputDate = receipt.ExpirationDate;
                DateTime? notificationDate = null;

                if(inputDate.HasValue)
                    { notificationDate = inputDate.Value.Subtract(TimeSpan.FromDays(2)); }

                // Requests whose firing day is before today are not removed. For example, a
                // receipt expiring tomorrow had its firing day yesterday, so nothing is done.
                if (notificationDate != null && notificationDate.Value.Date >= DateTime.Now.Date)
                {
                    UNUserNotificationCenter.Current.RemovePendingNotificationRequests(new string[] { $"{receipt.Value}_{notificationDate.Value:d}" });
                }
            }
            catch { }
        }

        public void RemoveLocalNotification(string title, DateTime notificationDate)
        {
            try
            {
                // The id matches only when notificationDate falls on the same day as the date used
                // to create the request.
                UNUserNotificationCenter.Current.RemovePendingNotificationRequests(new string[] { $"{title}_{notificationDate:d}" });
            }
            catch { }
        }
        #endregion
    }
}
