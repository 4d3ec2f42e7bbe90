namespace EltaTo.iOS
{
    public partial class TabBarController
    {
        /// <summary>
        /// Shows the introduction from the given page. The app has no introduction pages, so the
        /// introduction counts as finished at once.
        /// </summary>
        public void PresentIntroductionController(int page)
        {
            Settings.Set(Settings.SettingsKeys.HasFinishedIntroductionKey, true);
        }
    }
}
