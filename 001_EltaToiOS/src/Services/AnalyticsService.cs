/*
 * Sends analytics to Google Analytics through the shared Gai tracker, and to App Center.
 * Initialize subscribes to changes of the static Analytics settings. Each change copies the screen
 * name, dispatch interval, dry run, user id and client id onto the tracker. Events, screen views
 * and exceptions are built with DictionaryBuilder and sent on the default tracker. Failed events
 * and page views are reported to App Center Crashes with their data, while failed exception
 * reports are dropped.
 */
using System;
using System.Collections.Generic;

using Foundation;
using Google.Analytics;

using EltaTo.Analytics;
using EltaTo.Models;
using EltaTo.Interfaces;
using EltaTo.Managers;

using System.ComponentModel;
using System.Diagnostics;

using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;

namespace EltaTo.iOS.Services
{
    public class AnalyticsService : IAnalyticsService
    {
        #region Variables

        private static Gai _gaInstance = null;
        private static ITracker _gaTracker = null;

        private static AnalyticsService _service = null;

        #endregion

        #region Properties

        public static AnalyticsService Current
        {
            // _service stays null in this class, so each read returns a new instance. The
            // instances share state only through the static Analytics settings and
            // Gai.SharedInstance.
            get { return _service ?? new AnalyticsService(); }
        }

        /// <summary>
        /// The tracker's settings; Initialize copies their changes onto the shared tracker.
        /// </summary>
        public static AnalyticSettings Analytics { get; } = new AnalyticSettings();

        #endregion

        #region Methods

        public void Initialize()
        {
            // Analytics is set once and is never null, so this always subscribes. Calling
            // Initialize twice subscribes twice, and every change is then copied twice.
            if (Analytics != null)
                Analytics.PropertyChanged += Current_PropertyChanged;
        }

        private void Current_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            AnalyticSettings settings = (AnalyticSettings)sender;
            // All five values are copied whichever property changed, since e.PropertyName is not
            // read. The sender must be an AnalyticSettings, or the cast throws.
            Gai.SharedInstance.DefaultTracker.Set(GaiConstants.ScreenName, settings.ScreenName);

            Gai.SharedInstance.DispatchInterval = settings.DispatchInterval;
            Gai.SharedInstance.DryRun = settings.DryRun;

            Gai.SharedInstance.DefaultTracker.Set(GaiConstants.UserId, settings.UserId);
            Gai.SharedInstance.DefaultTracker.Set(GaiConstants.ClientId, settings.ClientId);
        }

        public void EnableAdvertisingCollection(bool isEnabled)
        {
            Gai.SharedInstance.DefaultTracker.SetAllowIdfaCollection(isEnabled);
        }

        public void TrackAppEvent(AnalyticEvent anEvent)
        {
            try
            {
                // Value is not sent; the hit carries only category, action and label.
                var centralPlatformEvent = DictionaryBuilder.CreateEvent(anEvent.CategoryName, anEvent.Action, anEvent.Label, null);
                Gai.SharedInstance.DefaultTracker.Send(centralPlatformEvent.Build());

                if(anEvent.ShowInConsole)
                    Debug.WriteLine($"Analytics => Category: {anEvent.CategoryName}, Action: {anEvent.Action}, Label: {anEvent.Label}");
            }
            catch (Exception ex)
            {
                // The event's fields go along as properties so the failed hit can be identified.
                Crashes.TrackError(ex, new Dictionary<string, string> { { "Category", anEvent.CategoryName }, { "Action", anEvent.Action }, { "Label", anEvent.Label }, { "Value", anEvent.Value.ToString() } });
            }
        }

        public void TrackAppPage(string pageName)
        {
            try
            {
                DictionaryBuilder builder = DictionaryBuilder.CreateScreenView();

                // The screen name stays set on the tracker, so later hits carry it too.
                Gai.SharedInstance.DefaultTracker.Set(GaiConstants.ScreenName, pageName);
                Gai.SharedInstance.DefaultTracker.Send(builder.Build());            
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex, new Dictionary<string, string> { { "Page Name", pageName } });
            }
        }

        public void TrackAppException(string ExceptionMessageToTrack, bool isFatalException)
        {
            try
            {
                // Only the message and the fatal flag are sent, and any failure is ignored.
                DictionaryBuilder builder = DictionaryBuilder.CreateException(ExceptionMessageToTrack, NSNumber.FromBoolean(isFatalException));

                Gai.SharedInstance.DefaultTracker.Send(builder.Build());
            }
            catch { }
        }

        public void TrackAppException(Exception ExceptionToTrack, bool isFatalException)
        {
            try
            {
                DictionaryBuilder builder = DictionaryBuilder.CreateException(ExceptionToTrack.Message, NSNumber.FromBoolean(isFatalException));

                Gai.SharedInstance.DefaultTracker.Send(builder.Build());
            }
            catch { }
        }

        public void SetUser(Dictionary<int, string> userData)
        {
            // The user id goes to the tracker's user id, every other entry to its custom dimension.
            foreach (var data in userData)
            {
                // For example, key 3 is sent as custom dimension "&cd3", while the key equal to
                // DataAttributeValue.Id becomes the tracker's user id.
                var key = data.Key == (int)DataAttributeValue.Id ? GaiConstants.UserId : $"&cd{data.Key}";
                Gai.SharedInstance.DefaultTracker.Set(key, data.Value);
            }
        }

        public void LogEvent(Dictionary<string, string> eventData)
        {
            // eventData must hold a "Category" entry, which names the event. Every entry, that one
            // included, is sent as a property.
            Microsoft.AppCenter.Analytics.Analytics.TrackEvent(eventData["Category"], eventData);
        }

        public void TrackPage(string title, string message)
        {
            // Records the page twice: as a Google Analytics screen view, and as an App Center
            // event named after the title with the message under "Page".
            TrackAppPage(title);
            Microsoft.AppCenter.Analytics.Analytics.TrackEvent(title, new Dictionary<string, string> { { "Page", message } });
        }

        public void TrackException(Exception exception, Dictionary<string, string> properties)
        {
            Crashes.TrackError(exception, properties);
        }

        public void TrackUserData()
        {
            // Reports a fixed "Test" exception to App Center Crashes under the page name
            // "Testing".
            Crashes.TrackError(new Exception("Test"), new Dictionary<string, string> { { "Page Name", "Testing" } });
        }
        #endregion
    }
}
