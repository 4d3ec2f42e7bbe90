namespace EltaTo.iOS.Models
{
    /// <summary>
    /// A discount card that a plan can include.
    /// </summary>
    public class DiscountCardRow
    {
        public string Title { get; set; }
    }
}
