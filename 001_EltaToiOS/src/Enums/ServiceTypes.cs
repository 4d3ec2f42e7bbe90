namespace EltaTo.Enums
{
    /// <summary>
    /// What a tile opens when it is tapped (see TilesSource.ItemSelected).
    /// </summary>
    public enum ServiceTypes
    {
        /// <summary>
        /// A page of the site, in the app's web screen.
        /// </summary>
        Web,
        /// <summary>
        /// A page in the in-app Safari view.
        /// </summary>
        Tutorials,
        /// <summary>
        /// A file the system opens, outside the app.
        /// </summary>
        Media,
        /// <summary>
        /// A flow the home screen owns itself (removing ads, the discount card).
        /// </summary>
        Order
    }
}
