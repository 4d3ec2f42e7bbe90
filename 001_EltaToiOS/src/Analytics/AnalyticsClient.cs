/*
 * Sends the screens' analytics to the core's AnalyticsManager. Events become an AnalyticEvent with
 * a category, an action and an optional label. Exceptions arrive as an ExceptionReport, which can
 * prefix the message with where the exception was caught. The event and action names live as
 * string constants in AnalyticsEvent.
 */
using System;
using EltaTo.Analytics;
using EltaTo.Managers;

namespace EltaTo.iOS.Managers
{
    /// <summary>
    /// The screens' analytics calls, passed on to the core's AnalyticsManager.
    /// </summary>
    public static class AnalyticsClient
    {
        public static void LogEvent(string category, string action, string label = null)
        {
            // A label that is left out stays null on the event.
            AnalyticsManager.TrackAppEvent(new AnalyticEvent { CategoryName = category, Action = action, Label = label });
        }

        /// <summary>
        /// An event that is its own category and action.
        /// </summary>
        public static void LogEvent(string singleEvent)
        {
            LogEvent(singleEvent, singleEvent);
        }

        public static void LogException(ExceptionReport report)
        {
            // Only the report's possibly wrapped exception is passed on.
            AnalyticsManager.TrackAppException(report.Exception, false);
        }
    }

    /// <summary>
    /// An exception and where it was caught.
    /// </summary>
    public class ExceptionReport
    {
        public ExceptionReport(Exception exception, string context = null)
        {
            // With context "Pharmacy search" and message "timeout", the new message is "Pharmacy
            // search: timeout", and the caught exception is kept as the inner exception. Without a
            // context, the exception is kept as it is. When a context is given, exception must not
            // be null, because its Message is read.
            Exception = context == null ? exception : new Exception($"{context}: {exception.Message}", exception);
        }

        public Exception Exception { get; }
    }

    /// <summary>
    /// Names of the screens' analytics events.
    /// </summary>
    public static class AnalyticsEvent
    {
        public const string Upgrade = "Upgrade";
        public const string Forms = "Forms";
        public const string DiscountCard = "DiscountCard";
        public const string MissingPurchase = "MissingPurchase";

        public static class Actions
        {
            public const string UpgradeJourneyStarted = "UpgradeJourneyStarted";
            public const string UpgradeApp = "UpgradeApp";
            public const string ContinuePurchase = "ContinuePurchase";
            public const string Back = "Back";
            public const string Changed = "Changed";
            public const string UnHidden = "UnHidden";
            public const string DiscountCardViewTapped = "DiscountCardViewTapped";
        }

        public static class Categories
        {
            /// <summary>
            /// These hold the same strings as three of the outer Actions constants, so either
            /// reference gives the same event text.
            /// </summary>
            public static class Actions
            {
                public const string UpgradeJourneyStarted = "UpgradeJourneyStarted";
                public const string Upgrade = "Upgrade";
                public const string DiscountCardViewTapped = "DiscountCardViewTapped";
            }
        }
    }
}
