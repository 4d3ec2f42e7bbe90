namespace Constants.Analytics
{
    /// <summary>
    /// Category and action names of the analytics events the screens send by name.
    /// </summary>
    public static class AnalyticConstants
    {
        public const string CategoryDrugPage = "DrugPage";
        public const string ActionSearch = "Search";
    }
}
