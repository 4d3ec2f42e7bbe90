using System;
using System.Collections.Generic;
using System.Linq;
using Foundation;
using UIKit;
using EltaTo.Managers;
using EltaTo.iOS.LockControllers;
using EltaTo.iOS.Managers;
using EltaTo.iOS.Views;
using static EltaTo.Settings;

namespace EltaTo.iOS.Models
{
    /// <summary>
    /// The table half of the settings source: the visible rows by section and their cells, the
    /// switch changes, the PIN screen and the actions of the text and link rows.
    /// </summary>
    public partial class SettingsSource
    {
        #region Properties

        /// <summary>
        /// True while the PIN screen is shown.
        /// </summary>
        bool IsRegistrationDialog => _viewController?.PresentedViewController is LockSetViewController;

        /// <summary>
        /// The visible rows, one list per section, in the order the settings give them.
        /// </summary>
        List<List<ApplicationSetting>> Sections => _viewController.VisibleSettings.GroupBy(s => s.SectionType).Select(g => g.ToList()).ToList();

        #endregion

        #region Table View Source Overrides

        /// <summary>
        /// The row's number in the visible rows, counted over all sections.
        /// </summary>
        int RowIndex(NSIndexPath indexPath)
        {
            return Sections.Take(indexPath.Section).Sum(s => s.Count) + indexPath.Row;
        }

        public override nint NumberOfSections(UITableView tableView)
        {
            return Sections.Count;
        }

        public override nint RowsInSection(UITableView tableview, nint section)
        {
            return Sections[(int)section].Count;
        }

        public override string TitleForHeader(UITableView tableView, nint section)
        {
            return Sections[(int)section][0].SectionType.ToString();
        }

        public override UIView GetViewForHeader(UITableView tableView, nint section)
        {
            var header = (HeaderCell)tableView.DequeueReusableHeaderFooterView(HeaderCell.CellId);
            header.UpdateData(TitleForHeader(tableView, section));
            return header;
        }

        public override UITableViewCell GetCell(UITableView tableView, NSIndexPath indexPath)
        {
            var setting = (ApplicationSetting)_viewController.GetItem(RowIndex(indexPath));
            switch (setting)
            {
                case SwitchSetting switchSetting:
                    // A reused cell keeps its handler; only a new one is hooked up.
                    var switchCell = tableView.DequeueReusableCell(SwitchCell.CellId) as SwitchCell;
                    if (switchCell == null)
                    {
                        switchCell = new SwitchCell();
                        switchCell.SwitchCellCallBack += SwitchCell_ValueChanged;
                    }
                    switchCell.SwitchItem.Tag = setting.ID;
                    switchCell.UpdateData(switchSetting);
                    _switches.RemoveAll(c => c == switchCell || c.SwitchItem.Tag == setting.ID);
                    _switches.Add(switchCell);
                    return switchCell;
                case LinkSetting linkSetting:
                    var linkCell = (LinkCell)tableView.DequeueReusableCell(LinkCell.CellId, indexPath);
                    linkCell.UpdateData(linkSetting);
                    return linkCell;
                case TextSetting versionSetting when versionSetting == Settings.Current.VersionSetting:
                    var summaryCell = (SummaryHeaderCell)tableView.DequeueReusableCell(SummaryHeaderCell.CellId, indexPath);
                    summaryCell.UpdateData(versionSetting.DisplayName, versionSetting.Value);
                    return summaryCell;
                default:
                    var textCell = (TextCell)tableView.DequeueReusableCell(TextCell.CellId, indexPath);
                    textCell.UpdateData((TextSetting)setting);
                    return textCell;
            }
        }

        #endregion

        #region Callback Methods

        /// <summary>
        /// The switch reports its Tag, which is the setting's ID.
        /// </summary>
        void SwitchCell_ValueChanged(int position, bool isEnabled)
        {
            var setting = (SwitchSetting)Settings.Current.ApplicationSettings.Find(s => s.ID == position);
            var switchCell = _switches.Find(c => c.SwitchItem.Tag == position);
            // The PIN switch follows the stored PIN, so turning it runs the PIN dialogs instead.
            if (setting.Name == ApplicationSetting.IS_LOCKED_NAME)
            {
                switchCell.SwitchItem.SetState(!isEnabled, false);
                OnRowSelectedAction(setting);
                return;
            }
            // Turning notifications on sets them up first.
            if (setting.Name == ApplicationSetting.IS_NOTIFICATION_NAME && isEnabled)
            {
                OnRowSelectedAction(setting);
            }
            SwitchCell_SwitchCellCallBack(setting, switchCell.SwitchItem);
        }

        #endregion

        #region PIN

        /// <summary>
        /// A stored PIN is checked first; then editing asks for the new PIN and removing clears it.
        /// Without a stored PIN a new one is set.
        /// </summary>
        void ShowPinScreenDialog(int settingId, bool remove = false)
        {
            string pin = Settings.Current.PinValue;
            PresentLockScreen(pin, false, (isValid, value) =>
            {
                if (isValid && remove)
                {
                    Settings.Current.PinValue = null;
                    UpdatePinSwitch(settingId);
                    RemoveLockScreenCallback(true, value);
                }
                else if (isValid && pin != null)
                {
                    PresentLockScreen(null, true, (isSet, newPin) => SavePin(settingId, isSet, newPin));
                }
                else if (isValid)
                {
                    SavePin(settingId, true, value);
                }
            });
        }

        void SavePin(int settingId, bool isSet, string pin)
        {
            if (isSet)
            {
                Settings.Current.PinValue = pin;
                UpdatePinSwitch(settingId);
            }
            SetPinLockScreenCallback(isSet, pin);
        }

        void UpdatePinSwitch(int settingId)
        {
            _switches.Find(c => c.SwitchItem.Tag == settingId)?.SwitchItem.SetState(Settings.Current.IsPinProtected, true);
        }

        /// <summary>
        /// The PIN screen is closed before its result is used, so the result can show its alert.
        /// </summary>
        void PresentLockScreen(string verificationPin, bool isEditMode, Action<bool, string> callback)
        {
            var options = new LockViewOptions
            {
                IsEditMode = isEditMode,
                CanCancel = true,
                VerificationPin = verificationPin,
                DeferBiometricsID = true,
                CallbackHandler = (isValid, value) => _viewController.DismissViewController(true, () => callback(isValid, value))
            };
            _viewController.PresentViewController(new LockSetViewController(options), true, null);
        }

        #endregion

        #region Actions

        /// <summary>
        /// Runs what a text or link row stands for; switch rows change through their switch.
        /// </summary>
        void OnSettingAction(ApplicationSetting item)
        {
            if (item is SwitchSetting)
                return;

            switch (item.PropertyType)
            {
                case SettingProperty.ReportProblem:
                    FeedbackManager.ReportProblem();
                    return;
                case SettingProperty.MakeSuggestion:
                    FeedbackManager.MakeSuggestion();
                    return;
                case SettingProperty.RateReview:
                    FeedbackManager.RateReview();
                    return;
                case SettingProperty.SubmitEventLog:
                    SubmitEventLog();
                    return;
            }

            // The app's own upgrade link opens the upgrade screen; other links go to the system.
            if (item is LinkSetting upgrade && upgrade.Value == Constants.APP_UPGRADE_URL)
            {
                _viewController.NavigationController.PushViewController(new UpgradeViewController(), true);
                return;
            }

            if (item is LinkSetting link && NSUrl.FromString(link.Value) != null)
            {
                UIApplication.SharedApplication.OpenUrl(NSUrl.FromString(link.Value));
                return;
            }

            switch ((item as TextSetting)?.Action)
            {
                case SettingAction.ClearHistory:
                    Settings.Current.ClearHistory();
                    ShowMessage(item.DisplayName, "Your history has been cleared.");
                    break;
                case SettingAction.Logout:
                    Settings.Current.ContentManager.Logout();
                    break;
                case SettingAction.SendTransactions:
                    SendTransactions(item.DisplayName);
                    break;
            }
        }

        async void SendTransactions(string title)
        {
            int count = await TransactionManager.Current.SendTransactions();
            ShowMessage(title, string.Format("{0} purchase(s) sent.", count));
        }

        /// <summary>
        /// Uploads the event log with a reference the user can quote to support.
        /// </summary>
        async void SubmitEventLog()
        {
            string reference = DateTime.UtcNow.ToString("yyyyMMddHHmmss");
            try
            {
                if (await LogManager.Current.Upload(reference) == null)
                    throw new InvalidOperationException("The event log was not sent.");
                ShowMessage("Event log submitted", "Reference: " + reference);
            }
            catch (Exception)
            {
                ShowMessage("Error", "Unable to submit the event log.");
            }
        }

        void ShowMessage(string title, string message)
        {
            _viewController?.InvokeOnMainThread(() =>
            {
                var alert = UIAlertController.Create(title, message, UIAlertControllerStyle.Alert);
                alert.AddAction(UIAlertAction.Create("Ok", UIAlertActionStyle.Cancel, null));
                _viewController.PresentViewController(alert, false, null);
            });
        }

        #endregion
    }
}
