namespace EltaTo.iOS.Managers
{
    /// <summary>
    /// The purchase manager's state sent with a crash report.
    /// </summary>
    public class CrashReportModel
    {
        public string Error { get; set; }
        public string IsRestoreCall { get; set; }
        public string Version { get; set; }
        public string PMState { get; set; }
        public string PreviousPMState { get; set; }
        public string IsServerValidateCall { get; set; }
    }
}
