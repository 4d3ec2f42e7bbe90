namespace EltaTo.Interfaces
{
    /// <summary>
    /// Implemented by screens that report a name to analytics.
    /// </summary>
    public interface IScreenView {
        /// <summary>
        /// A name of the view for use in the analytics.
        /// </summary>
        string ScreenName { get; }
    }
}
