namespace EltaTo.iOS
{
    /// <summary>
    /// How this build of the app runs.
    /// </summary>
    public static class App
    {
        /// <summary>
        /// True only in test builds, which let the "cleanup" product through.
        /// </summary>
        public static bool IS_TESTING { get; set; }
    }
}
