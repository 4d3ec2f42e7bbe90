/*
 * Builds the PIN screen's view in code. It lays out a label, a secure number-pad field and three
 * buttons at fixed heights from the top. Each control spans the screen width less 20-point
 * margins. Tags 101–105 let ViewDidLoad find each control.
 */
using System;
using CoreGraphics;
using UIKit;

namespace EltaTo.iOS.LockControllers
{
    /// <summary>
    /// The view half of the PIN screen: the tagged controls that ViewDidLoad looks up.
    /// </summary>
    public partial class LockSetViewController
    {
        public override void LoadView()
        {
            var width = UIScreen.MainScreen.Bounds.Width;
            View = new UIView(UIScreen.MainScreen.Bounds) { BackgroundColor = UIColor.White };
            View.AddSubviews(
                new UILabel(new CGRect(20, 80, width - 40, 30)) { Tag = 101, Text = EDIT_SET_LABEL_TEXT, TextAlignment = UITextAlignment.Center },
                new UITextField(new CGRect(20, 130, width - 40, 40)) { Tag = 102, Placeholder = "4 digit PIN", KeyboardType = UIKeyboardType.NumberPad, SecureTextEntry = true, TextAlignment = UITextAlignment.Center },
                CreateButton(103, "Help", 180),
                CreateButton(104, EDIT_SET_LABEL_TEXT, 230),
                CreateButton(105, EDIT_CANCEL_TEXT, 280));
        }

        /// <summary>
        /// For example, a top of 230 gives a 40-point-high button from y 230 to 270, 40 points
        /// narrower than the screen.
        /// </summary>
        private static UIButton CreateButton(nint tag, string title, nfloat top)
        {
            var button = new UIButton(UIButtonType.System) { Frame = new CGRect(20, top, UIScreen.MainScreen.Bounds.Width - 40, 40), Tag = tag };
            button.SetTitle(title, UIControlState.Normal);
            return button;
        }
    }
}
