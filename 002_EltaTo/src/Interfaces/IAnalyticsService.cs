using System;
using System.Collections.Generic;
using EltaTo.Analytics;

namespace EltaTo.Interfaces
{
    /// <summary>
    /// Analytics Service
    /// </summary>
    public interface IAnalyticsService
    {
        /// <summary>
        /// Track App Event
        /// </summary>
        /// <param name="anEvent">Analytic Event</param>
        void TrackAppEvent(EltaTo.Analytics.AnalyticEvent anEvent);

        /// <summary>
        /// Track App Page
        /// </summary>
        /// <param name="pageName">Page Name</param>
        void TrackAppPage(string pageName);

        /// <summary>
        /// Identify Exception
        /// </summary>
        /// <param name="ExceptionMessageToTrack">Exception Message</param>
        /// <param name="isFatalException">Flag - If error is fatal</param>
        void TrackAppException(string ExceptionMessageToTrack, bool isFatalException);

        /// <summary>
        /// Identify Exception
        /// </summary>
        /// <param name="ExceptionToTrack">Exception Object</param>
        /// <param name="isFatalException">Flag - If error is fatal</param>
        void TrackAppException(Exception ExceptionToTrack, bool isFatalException);

        /// <summary>
        /// Set the user data sent with later hits
        /// </summary>
        /// <param name="userData">Values keyed by dimension or DataAttributeValue</param>
        void SetUser(Dictionary<int, string> userData);

        /// <summary>
        /// Log an event
        /// </summary>
        /// <param name="eventData">Category, action, label and value</param>
        void LogEvent(Dictionary<string, string> eventData);

        /// <summary>
        /// Track a page view
        /// </summary>
        /// <param name="title">Title</param>
        /// <param name="message">Message</param>
        void TrackPage(string title, string message);

        /// <summary>
        /// Track an exception with its properties
        /// </summary>
        /// <param name="exception">Exception Object</param>
        /// <param name="properties">Properties</param>
        void TrackException(Exception exception, Dictionary<string, string> properties);
    }
}
