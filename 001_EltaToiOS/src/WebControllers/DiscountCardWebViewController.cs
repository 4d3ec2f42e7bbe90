namespace EltaTo.iOS.WebControllers
{
    /// <summary>
    /// A web page shown over the discount card.
    /// </summary>
    public class DiscountCardWebViewController : GalmerexWebViewController
    {
    }
}
