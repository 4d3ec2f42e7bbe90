namespace EltaTo.iOS.WebControllers
{
    /// <summary>
    /// The pharmacy price search a web screen opens with, and where the web view last was.
    /// </summary>
    public class NavigationManager
    {
        public static NavigationManager Instance { get; } = new NavigationManager();

        public NavigationState SearchState { get; set; }

        public NavigationState LastState { get; set; }

        public void UpdateLastState(string url, long timestamp, bool isRestored)
        {
            LastState.Url = url;
            LastState.Timestamp = timestamp;
            LastState.IsRestored = isRestored;
        }
    }

    public class NavigationState
    {
        public string DrugSlug { get; set; }
        public string ZipCode { get; set; }
        public string Distance { get; set; }
        public string Url { get; set; }
        public long Timestamp { get; set; }
        public bool IsRestored { get; set; }
    }
}
