using System;
using System.Collections.Generic;
using CoreGraphics;
using UIKit;

namespace EltaTo.iOS.Controls
{
    /// <summary>
    /// Offers the subscription options as buttons; choosing one tells OnSelectedCard its index.
    /// </summary>
    public class UpgradePopupView : UIView
    {
        /// <summary>
        /// Index 0 is the first option, the one with the discount card.
        /// </summary>
        public event Action<int> OnSelectedCard;

        public static UpgradePopupView Create()
        {
            return new UpgradePopupView { BackgroundColor = UIColor.White };
        }

        /// <summary>
        /// One button per option, stacked from the top of the popup.
        /// </summary>
        public IEnumerable<string> Subscriptions
        {
            set
            {
                int index = 0;
                foreach (var option in value)
                {
                    int selected = index++;
                    var button = new UIButton(UIButtonType.System) { Frame = new CGRect(20, 20 + selected * 50, Frame.Width - 40, 40) };
                    button.SetTitle(option, UIControlState.Normal);
                    button.TouchUpInside += (sender, e) => OnSelectedCard?.Invoke(selected);
                    AddSubview(button);
                }
            }
        }
    }
}
