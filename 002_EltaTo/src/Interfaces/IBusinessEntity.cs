namespace EltaTo.Interfaces
{
    /// <summary>
    /// Interface IBusinessEntity
    /// </summary>
    public interface IBusinessEntity
    {
        /// <summary>
        /// Gets or sets the identifier.
        /// </summary>
        /// <value>The identifier.</value>
        int Id { get; set; }
    }
}
