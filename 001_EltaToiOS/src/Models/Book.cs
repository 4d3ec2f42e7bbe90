namespace EltaTo.iOS.Models
{
    /// <summary>
    /// What the app keeps about a tile's media: whether its address error is still to be shown.
    /// </summary>
    public class Book
    {
        public int Id { get; set; }

        public bool ShowAddressErrorMessage { get; set; } = true;
    }
}
