/*
 * A label that draws its text within its rect shrunk by Insets.
 */
using CoreGraphics;
using UIKit;

namespace EltaTo.iOS.Views
{
    public class PaddedLabel : UILabel
    {
        public UIEdgeInsets Insets { set; get; }

        public override void DrawText(CGRect rect)
        {
            base.DrawText(this.Insets.InsetRect(rect));
        }
    }
}
