/*
 * A settings cell with a title and a switch, built in code under CellId with fixed frames from the
 * main screen's width. UpdateData shows a SwitchSetting's name and state. A toggle raises
 * SwitchCellCallBack with the switch's Tag and new state, so the owner sets SwitchItem.Tag to tell
 * the rows apart. The accessibility label is rebuilt on each toggle.
 */
using System;
using UIKit;
using CoreGraphics;
using static EltaTo.Settings;
using Foundation;

namespace EltaTo.iOS.Views
{
    [Register ("SwitchCell")]
    public class SwitchCell : UITableViewCell 
    {
        private UILabel title;
        private UISwitch switchView;

        public static readonly NSString CellId = new NSString("SwitchCell");

        public delegate void SwitchCellCallbackDelegate (int position, bool isEnabled);
        public event SwitchCellCallbackDelegate SwitchCellCallBack;

        public UISwitch SwitchItem => switchView;

        public SwitchCell () : base (UITableViewCellStyle.Default, CellId.ToString())
        {
            this.TranslatesAutoresizingMaskIntoConstraints = true;

            // Starts at x 16 with half the width left after 16 pt margins; on a 375 pt screen that
            // is 171.5 pt.
            this.title = new UILabel() {
				Frame = new CoreGraphics.CGRect(16, 18, (UIScreen.MainScreen.Bounds.Width - (16 * 2)) / 2, 16),
				Font = UIFont.PreferredBody,
				TextColor = UIColor.Black
			};

            // The switch sits 80 pt in from the right edge, at x 295 on a 375 pt screen.
            switchView = new UISwitch { 
				Frame = new CoreGraphics.CGRect(UIScreen.MainScreen.Bounds.Width - (16 * 5), 8, 60, 20),
				TranslatesAutoresizingMaskIntoConstraints = false 
			};
            switchView.ValueChanged += SwitchView_ValueChanged;

			AddSubviews (new UIView[] { title, switchView });
            
            SelectionStyle = UITableViewCellSelectionStyle.None;
            BackgroundColor = UIColor.White;
        }

        public override void LayoutSubviews ()
        {
            base.LayoutSubviews ();
        }

        public void UpdateData (SwitchSetting setting)
        {
            if (setting == null)
                return;

            this.title.Text = setting.DisplayName;
            // SizeToFit replaces the half-width frame with the text's own size.
            title.SizeToFit ();
            switchView.On = setting.IsEnabled;

            // The name is followed by the on/off wording, which is repeated after "Double tap to
            // change".
            AccessibilityLabel = string.Format ("{0} {1}. Double tap to change {1}", setting.DisplayName, setting.GetOnOffString (setting.IsEnabled));
            AccessibilityHint = "Double tap to change.";
        }

        void SwitchView_ValueChanged (object sender, EventArgs e)
        {
            // The tag is sent as the row position; with no subscriber only the accessibility label
            // changes.
            if (SwitchCellCallBack != null)
                SwitchCellCallBack ((int)switchView.Tag, switchView.On);
            
            // Uses the literal "On" or "Off" here, where UpdateData uses GetOnOffString.
            AccessibilityLabel = string.Format ("{0} {1}. Double tap to change {1}", this.title.Text, switchView.On ? "On" : "Off");
        }

        protected override void Dispose (bool disposing)
        {
            if (disposing)
            {
	            title.Dispose();
	            switchView.Dispose();
            }
	        
            base.Dispose (disposing);
        }
    }   
}
