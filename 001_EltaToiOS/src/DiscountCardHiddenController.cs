using UIKit;

namespace EltaTo.iOS
{
    /// <summary>
    /// Tells the user that the discount card is hidden and how to show it.
    /// </summary>
    public class DiscountCardHiddenController : UIViewController
    {
        public override void ViewDidLoad()
        {
            base.ViewDidLoad();

            Title = "Discount Card";
            var message = new UILabel { Text = "The discount card is hidden while location is off. Tap Show Diabetes Card to show it.", Lines = 0 };
            var okButton = new UIButton(UIButtonType.System);
            okButton.SetTitle("OK", UIControlState.Normal);
            okButton.TouchUpInside += (sender, e) => DismissViewController(true, null);
            View.AddSubviews(message, okButton);
        }
    }
}
