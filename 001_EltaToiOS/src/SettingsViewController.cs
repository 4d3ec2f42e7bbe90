using CoreGraphics;
using Foundation;
using ObjCRuntime;
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using Google.Analytics;
using UIKit;
using EltaTo.Managers;
using EltaTo.iOS.Helpers;
using EltaTo.iOS.Models;
using EltaTo.iOS.Views;
using static EltaTo.Settings;

namespace EltaTo.iOS
{
    [Register("SettingsViewController")]
    public partial class SettingsViewController:GalmerexTableViewController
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

            Title = ScreenName;
            TableView.RegisterClassForCellReuse(typeof(TextCell), TextCell.CellId);
            TableView.RegisterClassForCellReuse(typeof(LinkCell), LinkCell.CellId);
            TableView.RegisterClassForCellReuse(typeof(SummaryHeaderCell), SummaryHeaderCell.CellId);
            TableView.RegisterClassForHeaderFooterViewReuse(typeof(HeaderCell), HeaderCell.CellId);
            TableViewHelper.SetupTableView(TableView);
            TableView.Source = new SettingsSource(this);
        }

        /// <summary>
        /// The rows shown, in section order; rows hidden for the user's login state are left out.
        /// </summary>
        public List<ApplicationSetting> VisibleSettings
        {
            get
            {
                bool isLoggedIn = Settings.Current.IsLoggedIn;
                return Settings.Current.ApplicationSettings.FindAll(s => !(s.IsHideForAnonymous && !isLoggedIn) && !(s.IsHideForAuthenticated && isLoggedIn));
            }
        }

        public object GetItem(int row)
        {
            return VisibleSettings[row];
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
