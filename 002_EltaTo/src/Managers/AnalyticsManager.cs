/*
 * Sends analytics calls through one shared instance whose service comes from the Xamarin.Forms
 * DependencyService when Current is first read. UpdateAnalyticsData turns UserManager's current
 * user into int-keyed user data, hands it to the service and keeps it in the static
 * AnalyticsUserData. Event and page tracking read the user id from that stored data, so
 * UpdateAnalyticsData should run before them. The exception overloads rebuild the user data on
 * each call and send the method handle and name, the fatal flag, the id and the device token as
 * string properties.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using EltaTo.Analytics;
using EltaTo.Interfaces;
using EltaTo.Models;
using Xamarin.Forms;

namespace EltaTo.Managers
{
    public partial class AnalyticsManager
    {
        /// <summary>
        /// Lazy defers construction to the first read of Current and, in its default thread-safe
        /// mode, builds the instance only once.
        /// </summary>
        static readonly Lazy<AnalyticsManager> _instance = new Lazy<AnalyticsManager>(() => new AnalyticsManager());
        public static AnalyticsManager Current
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _instance.Value;
            }
        }

        public readonly IAnalyticsService Service;

        /// <summary>
        /// Public and static, so any code can replace it; it stays null until UpdateAnalyticsData
        /// first assigns it.
        /// </summary>
        public static Dictionary<int, string> AnalyticsUserData;

        [MethodImpl(MethodImplOptions.NoInlining)]
        AnalyticsManager()
        {
            Service = DependencyService.Get<IAnalyticsService>();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void UpdateAnalyticsData()
        {
            var currentUser = UserManager.Current.CurrentUser;
            var analyticsUserData = AnalyticsUserDataFromUser(currentUser);

            // The service is called only when the new data does not equal the stored data, and the
            // stored value is replaced only in that branch.
            if (!analyticsUserData.Equals(AnalyticsUserData))
            {
                Current.Service.SetUser(analyticsUserData);
                AnalyticsUserData = analyticsUserData;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void TrackAppEvent(AnalyticEvent anEvent)
        {
            var eventData = AnalyticsEventDataFromEvent(anEvent);
            // Reads the stored user data; the id is blank until UpdateAnalyticsData has run.
            var message = $"{anEvent.ToString()}: UserID = {AnalyticsUserData?[(int)DataAttributeValue.Id]}";
            Current.Service.LogEvent(eventData);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void TrackAppPage(string pageName)
        {
            var title = Constants.APPLICATION_ID;
            // The same: the id is blank until AnalyticsUserData is set.
            var message = $"{pageName} page viewed by {AnalyticsUserData?[(int)DataAttributeValue.Id]}";
            Current.Service.TrackPage(title, message);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void TrackAppException(string exception, bool isFatal)
        {
            // This exception is created and never thrown, so its TargetSite is null: the handle
            // entry becomes an empty string and the name entry becomes ".()".
            var exceptionToTrack = new Exception(exception);
            var currentUser = UserManager.Current.CurrentUser;
            var analyticsUserdata = AnalyticsUserDataFromUser(currentUser);
            // Keys come from nameof or ToString on DataAttributeValue members, so renaming one of
            // them changes the property name that is sent; isFatal is stored as "True" or "False".
            var properties = new Dictionary<string, string>
            {
                {nameof(DataAttributeValue.executingMethodHandle), exceptionToTrack.TargetSite?.MethodHandle.Value.ToString() ?? string.Empty},
                {nameof(DataAttributeValue.executingMethodName), $"{exceptionToTrack.TargetSite?.DeclaringType.Name}.{exceptionToTrack.TargetSite?.Name}()"},
                {nameof(DataAttributeValue.isFatal), isFatal.ToString()},
                {DataAttributeValue.Id.ToString(), analyticsUserdata[(int)DataAttributeValue.Id]},
                {DataAttributeValue.DeviceToken.ToString(), analyticsUserdata[(int)DataAttributeValue.DeviceToken]}
            };

            Current.Service.TrackException(exceptionToTrack, properties);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void TrackAppException(Exception exception, bool isFatal)
        {
            // A thrown exception normally carries a TargetSite, so the handle and method name are
            // filled in here; exception itself must not be null, since its TargetSite is read
            // without ?..
            var currentUser = UserManager.Current.CurrentUser;
            var analyticsUserdata = AnalyticsUserDataFromUser(currentUser);
            var properties = new Dictionary<string, string>
            {
                {nameof(DataAttributeValue.executingMethodHandle), exception.TargetSite?.MethodHandle.Value.ToString() ?? string.Empty},
                {nameof(DataAttributeValue.executingMethodName), $"{exception.TargetSite?.DeclaringType.Name}.{exception.TargetSite?.Name}()"},
                {nameof(DataAttributeValue.isFatal), isFatal.ToString()},
                {DataAttributeValue.Id.ToString(), analyticsUserdata[(int)DataAttributeValue.Id]},
                {DataAttributeValue.DeviceToken.ToString(), analyticsUserdata[(int)DataAttributeValue.DeviceToken]}
            };

            Current.Service.TrackException(exception, properties);
        }
    }
}
