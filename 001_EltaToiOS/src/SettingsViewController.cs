using CoreGraphics;
using Foundation;
using ObjCRuntime;
using System;
using System.CodeDom.Compiler;
using Google.Analytics;
using UIKit;
using EltaTo.Managers;
using Settings = EltaTo.Managers.Settings;

namespace EltaTo.iOS
{
    [Register("SettingsViewController")]
    public class SettingsViewController:GalmerexTableViewController
    {
        private UITableView _settingsTableView;

        public override string ScreenName => "Settings";

        [Outlet]
        [GeneratedCode("iOS Designer", "1.0")]
        private UITableView SettingsTableView
        {
            set
            {
                _settingsTableView = value;
            }
        }

        public SettingsViewController()
        {
        }

        public SettingsViewController(IntPtr handle) : base(handle)
        {
        }

        public override void ViewDidLoad()
        {
            base.ViewDidLoad();
        }

        public override void ViewWillAppear(bool animated)
        {
            base.ViewWillAppear(animated);
            TableView.Hidden = false;
        }

        public override void ViewDidAppear(bool animated)
        {
            base.ViewDidAppear(animated);
        }

        public override void DidReceiveMemoryWarning()
        {
            base.DidReceiveMemoryWarning();
            // Release any cached data, images, etc that aren't in use.
        }

        private void ReleaseDesignerOutlets()
        {
            _settingsTableView?.Dispose();
            _settingsTableView = null;
        }
    }
}
