using System;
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
    }
}
