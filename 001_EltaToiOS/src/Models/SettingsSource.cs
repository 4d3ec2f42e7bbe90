/*
 * Drives the settings table of a SettingsViewController. A tap fetches the ApplicationSetting for
 * the row from the controller and runs OnRowSelectedAction, then OnSettingAction.
 * OnRowSelectedAction checks the stored preference named after the setting. When that preference
 * is true it offers an alert to clear the screen-lock PIN, to unlock premium with a PIN, or to
 * edit or remove the lock PIN. Otherwise it turns on notifications or opens the PIN dialog. Switch
 * cells are found by matching their switch Tag to a setting ID, and switch toggles reach the
 * setting's OnSelected unless IsRegistrationDialog is set.
 */
using System;
using UIKit;
using System.Collections.Generic;
using static EltaTo.Settings;
using EltaTo.Interfaces;
using DependencyService = Xamarin.Forms.DependencyService;
using EltaTo.iOS.Views;

namespace EltaTo.iOS.Models
{
    public partial class SettingsSource : UITableViewSource
    {
        #region Variables

        SettingsViewController _viewController = null;
        /// <summary>
        /// Searched with Find for the cell whose switch Tag equals a setting's ID; Find gives null
        /// when no cell matches.
        /// </summary>
        List<SwitchCell> _switches = new List<SwitchCell>();

        #endregion

        #region Constructor/Destructor

        public SettingsSource(SettingsViewController viewController)
        {
            _viewController = viewController;
        }

        #endregion

        #region Callback Methods

        private async void SwitchCell_SwitchCellCallBack(SwitchSetting setting, UISwitch switchItem)
        {
            // Toggles are dropped while IsRegistrationDialog is true. The setting must be an
            // ApplicationSetting, or the cast throws.
            if(!IsRegistrationDialog)
                ((ApplicationSetting)setting).OnSelected(switchItem.On);
        }

        #endregion

        #region Table View Source Overrides

        [System.Security.SecurityCritical]
        public override void RowSelected(UITableView tableView, Foundation.NSIndexPath indexPath)
        {
            // The index path is mapped through RowIndex before the controller lookup, and the item
            // returned must be an ApplicationSetting.
            ApplicationSetting item = (ApplicationSetting)_viewController.GetItem(RowIndex(indexPath));

            // Both run on every tap, the second as soon as the first returns; alerts presented by
            // the first are not waited for.
            OnRowSelectedAction(item);
            OnSettingAction(item);
        }

        #endregion

        #region UIActionSheetDelegate

        void OnRowSelectedAction(ApplicationSetting item)
        {
            try
            {
                // Only a stored true value enters this branch, and the branch then returns. So a
                // true preference whose name matches none of the three cases below does nothing. A
                // missing key, a false value or an exception in this block falls through to the
                // code after the catch.
                if (Xamarin.Essentials.Preferences.ContainsKey(item.Name) && Xamarin.Essentials.Preferences.Get(item.Name, false))
                {
                    UIAlertController action;

                    // string.Compare is case-sensitive and culture-aware; a result of 0 means the
                    // names are equal.
                    if (string.Compare(item.Name, ApplicationSetting.KEEP_SCREEN_LOCK_NAME) == 0)
                    {
                        action = UIAlertController.Create("Clear PIN", "Do you wish to clear the current PIN?", UIAlertControllerStyle.Alert);

                        action.AddAction(UIAlertAction.Create("Yes",
                            UIAlertActionStyle.Default,
                            (act) =>
                            {
                                // The cell is looked up only when Yes is tapped. The lock is then
                                // cleared before the switch is turned off with animation.
                                SwitchCell switchCell = _switches.Find(c => c.SwitchItem.Tag == item.ID);
                                UserVariables.Current.SetLockScreen(false,false);
                                switchCell.SwitchItem.SetState(false, true);
                            }));

                        action.AddAction(UIAlertAction.Create("No",
                            UIAlertActionStyle.Default,
                            null));

                        _viewController.PresentViewController(action, false, null);
                    }
                    else if (string.Compare(item.Name, ApplicationSetting.IS_PREMIUM_ENABLED_NAME) == 0)
                    {
                        action = UIAlertController.Create("Unlock PIN", "Please enter your current PIN to unlock.", UIAlertControllerStyle.Alert);

                        // Looked up now and captured by the Ok handler below.
                        SwitchCell switchCell = _switches.Find(c => c.SwitchItem.Tag == item.ID);

                        action.AddAction(UIAlertAction.Create("Ok",
                            UIAlertActionStyle.Default,
                            async (act) =>
                            {
                                // The field exists because AddTextField runs before the alert is
                                // presented; its text is read only when Ok is tapped.
                                var field = action.TextFields[0];
                                bool isValid = await UserVariables.Current.ReleasePremiumLockScreen(field.Text);
                                // A valid PIN turns premium on and sets the switch on. An invalid
                                // one shows an error alert and sets the switch off.
                                if (isValid)
                                {
                                    UserVariables.Current.SetIsPremium(true, false);
                                    switchCell.SwitchItem.SetState(true, true);
                                }
                                else
                                {
                                    UIAlertController actionError = UIAlertController.Create("Error", "Unable to update PIN", UIAlertControllerStyle.Alert);
                                    actionError.AddAction(UIAlertAction.Create("Ok", UIAlertActionStyle.Cancel, null));

                                    _viewController.PresentViewController(actionError, false, null);
                                    switchCell.SwitchItem.SetState(false, true);
                                }
                            }));
                        action.AddTextField((textField) => textField.Placeholder = "Enter PIN");

                        _viewController.PresentViewController(action, false, null);
                    }
                    else if (string.Compare(item.Name, ApplicationSetting.IS_LOCKED_NAME) == 0)
                    {
                        action = UIAlertController.Create("Edit/Remove PIN", "Do you wish to edit or remove the current PIN?", UIAlertControllerStyle.Alert);

                        action.AddAction(UIAlertAction.Create("Edit",
                            UIAlertActionStyle.Default,
                            (act) =>
                            {
                                // Edit and Remove differ only in the extra true argument passed to
                                // ShowPinScreenDialog.
                                ShowPinScreenDialog(item.ID);
                            }));

                        action.AddAction(UIAlertAction.Create("Remove",
                            UIAlertActionStyle.Default,
                            (act) =>
                            {
                                ShowPinScreenDialog(item.ID, true);
                            }));

                        action.AddAction(UIAlertAction.Create("Cancel",
                            UIAlertActionStyle.Cancel,
                            null));

                        _viewController.PresentViewController(action, false, null);
                    }

                    return;
                }
            }
            catch { }

            // Reached when the preference is missing, false or could not be read.
            if (string.Compare(item.Name, ApplicationSetting.IS_NOTIFICATION_NAME) == 0)
            {
                SwitchCell switchCell = _switches.Find(c => c.SwitchItem.Tag == item.ID);
                // The switch is turned on right after Initialize is called. Initialize returns
                // nothing, so the permission answer is not waited for.
                DependencyService.Get<INotificationService>().Initialize();

                switchCell.SwitchItem.SetState(true, true);
            }
            else if (string.Compare(item.Name, ApplicationSetting.KEEP_SCREEN_LOCK_NAME) == 0)
            {
                // With no stored true value, both PIN settings open the PIN dialog with only the
                // setting ID.
                ShowPinScreenDialog(item.ID);
            }
            else if (string.Compare(item.Name, ApplicationSetting.IS_LOCKED_NAME) == 0)
            {
                ShowPinScreenDialog(item.ID);
            }
        }

        public void SetPinLockScreenCallback(bool isSet, string pin)
        {
            // Only success shows an alert; a failure stays silent and the pin argument is not
            // used.
            if (isSet)
            {
                UIAlertController actionSup = UIAlertController.Create("Saved!", "PIN lock update success!", UIAlertControllerStyle.Alert);
                actionSup.AddAction(UIAlertAction.Create("Ok", UIAlertActionStyle.Cancel, null));

                _viewController.PresentViewController(actionSup, false, null);
            }
        }

        /// <summary>
        /// As in SetPinLockScreenCallback, only a valid removal is confirmed, and the pin is not
        /// used.
        /// </summary>
        public void RemoveLockScreenCallback(bool isValid, string pin)
        {
            if (isValid)
            {
                UIAlertController actionSup = UIAlertController.Create("Deleted!", "PIN lock deleted success!", UIAlertControllerStyle.Alert);
                actionSup.AddAction(UIAlertAction.Create("Ok", UIAlertActionStyle.Cancel, null));

                _viewController.PresentViewController(actionSup, false, null);
            }
        }

        #endregion

        #region Event Handlers

        public void Destroy()
        {
            // Drops the controller reference so this source no longer holds the screen.
            this._viewController = null;
        }

        #endregion
    }
}
