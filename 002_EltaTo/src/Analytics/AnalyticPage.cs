namespace EltaTo.Analytics
{
    /// <summary>
    /// Analytic app page information
    /// </summary>
    public struct AnalyticPage
    {
        /// <summary>
        /// Page - Report Problem
        /// </summary>
        public static string ReportProblem
        {
            // These strings are the page names passed to TrackAppPage, so changing the text
            // changes the reported page name.
            get { return "Report Problem"; }
        }

        /// <summary>
        /// Page - Make Suggestion
        /// </summary>
        public static string MakeSuggestion
        {
            get { return "Make Suggestion"; }
        }

        /// <summary>
        /// Page - Rate
        /// </summary>
        public static string Rate
        {
            get { return "Rate"; }
        }

        /// <summary>
        /// Page - Home
        /// </summary>
        public static string Home
        {
            // Home shares its text with no other page. Rate has the same text as
            // EventCategory.Rate.
            get { return "Home"; }
        }

        /// <summary>
        /// Page - Settings
        /// </summary>
        public static string Settings
        {
            get { return "Settings"; }
        }

        /// <summary>
        /// Page - Web
        /// </summary>
        public static string Web
        {
            get { return "Web"; }
        }
    }
}
