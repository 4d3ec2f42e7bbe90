/*
 * Runs a PIN lock screen in one of two modes chosen by LockViewOptions: checking an existing PIN,
 * or setting a new 4-digit PIN that must be typed twice. ViewDidLoad finds the controls by tag and
 * wires up the buttons. The set button then either compares the entry with _pinValue, or stores a
 * valid first entry and switches to the confirm step. While checking, the screen can offer Touch
 * ID or Face ID through a shared LAContext, with the device passcode as the way out of a lockout.
 * Results go to the options' CallbackHandler, and the cancel paths can reset the screen instead of
 * closing it.
 */
using System;
using System.Linq;
using Foundation;
using LocalAuthentication;
using UIKit;
using System.Runtime.InteropServices;
using System.Security;
using EltaTo.Interfaces;

namespace EltaTo.iOS.LockControllers
{
    [Register("LockSetViewController")]
    [SecurityCritical]
    public partial class LockSetViewController : UIViewController, IScreenView
    {
        /// <summary>
        /// Titles for the buttons and the label; EDIT_SET_LABEL_TEXT is also used as the set
        /// button's title during setup.
        /// </summary>
        private const string EDIT_NEXT_TEXT = "Next";
        private const string EDIT_SAVE_TEXT = "Save";
        private const string EDIT_CANCEL_TEXT = "Cancel";
        private const string EDIT_BACK_TEXT = "Back";
        private const string EDIT_SET_LABEL_TEXT = "Set PIN";
        private const string EDIT_VERIFY_LABEL_TEXT = "Enter PIN";
        private const string CHECK_OK_TEXT = "Enter";

        private UITextField _pinEntry;
        private UILabel _lockTitle;
        private UIButton _lockHelp;
        private UIButton _setPinButton;
        private UIButton _cancelPinButton;
        /// <summary>
        /// True while the next set-button press compares the entry with _pinValue, both when
        /// checking a stored PIN and when confirming a new one.
        /// </summary>
        private bool _isVerifying;
        /// <summary>
        /// The PIN an entry is compared against: the stored PIN in check mode, or the first entry
        /// at the confirm step of setup.
        /// </summary>
        private string _pinValue;
        private LockViewOptions _options;
        /// <summary>
        /// Biometric context shared by ShowTouchAuthentication, OnResetSelected and ShowAlert; it
        /// is null when none is held.
        /// </summary>
        private LAContext _authContext;
        /// <summary>
        /// Stops a second biometric prompt from starting. It is cleared when the screen disappears,
        /// when no fingers are enrolled, and when the passcode reset replies.
        /// </summary>
        private bool _isAuthIdVerificationVisible;

        public string ScreenName => GetType().Name;

        public LockSetViewController(LockViewOptions options)
        {
            _options = options;
        }

        [SecuritySafeCritical]
        public override void DidReceiveMemoryWarning()
        {
            base.DidReceiveMemoryWarning();
        }

        [SecuritySafeCritical]
        public override void ViewDidLoad()
        {
            // Controls are found by tag, 101 to 105, in the loaded view. A view of another type
            // makes a cast throw, and a missing tag leaves null, which then fails at the event
            // hookups below.
            _lockTitle = (UILabel)View.ViewWithTag(101);
            _pinEntry = (UITextField)View.ViewWithTag(102);
            _lockHelp = (UIButton)View.ViewWithTag(103);
            _setPinButton = (UIButton)View.ViewWithTag(104);
            _cancelPinButton = (UIButton)View.ViewWithTag(105);

            _lockHelp.TouchUpInside += LockHelp_TouchUpInside;
            _setPinButton.TouchUpInside += SetPinButton_TouchUpInside;
            _cancelPinButton.TouchUpInside += CancelPinButton_TouchUpInside;

            // A stored PIN puts the screen straight into check mode; without one, the screen
            // starts in setup with _isVerifying false.
            if (_options.VerificationPin != null)
            {
                _isVerifying = true;
                _setPinButton.SetTitle(CHECK_OK_TEXT, UIControlState.Normal);
                _lockTitle.Text = EDIT_VERIFY_LABEL_TEXT;
                _pinValue = _options.VerificationPin;
            }
            // Edit mode is applied after the stored-PIN branch, so with both set the set button
            // reads Save, not Enter.
            if (_options.IsEditMode)
            {
                _lockHelp.SetTitle(EDIT_NEXT_TEXT, UIControlState.Normal);
                _lockHelp.Enabled = false;
                _lockHelp.Hidden = true;
                _setPinButton.SetTitle(EDIT_SAVE_TEXT, UIControlState.Normal);
            }
            if (!_options.CanCancel)
            {
                _cancelPinButton.SetTitle(EDIT_BACK_TEXT, UIControlState.Normal);
            }
            else
            {
                _cancelPinButton.SetTitle(EDIT_CANCEL_TEXT, UIControlState.Normal);
            }
        }

        private void LockHelp_TouchUpInside(object sender, EventArgs e)
        {
            // A screen that checks the stored PIN stays in check mode, so a new PIN cannot pass it.
            if (_options.VerificationPin != null)
            {
                return;
            }
            _lockTitle.Text = _pinEntry.Text;
            _pinEntry.Placeholder = "";
            _pinEntry.Text = "";
            // In edit mode the help button stays hidden and disabled; outside edit mode the set
            // button shows the setup title again.
            if (_options.IsEditMode)
            {
                _setPinButton.SetTitle(EDIT_SAVE_TEXT, UIControlState.Normal);
                _cancelPinButton.SetTitle(EDIT_BACK_TEXT, UIControlState.Normal);
                _lockHelp.Enabled = false;
                _lockHelp.Hidden = true;
            }
            else
            {
                _setPinButton.SetTitle(EDIT_SET_LABEL_TEXT, UIControlState.Normal);
                _cancelPinButton.SetTitle(EDIT_CANCEL_TEXT, UIControlState.Normal);
                _isVerifying = false;
            }
            // Setup starts over whichever branch ran.
            _isVerifying = false;
        }

        [SecurityCritical]
        private void SetPinButton_TouchUpInside(object sender, EventArgs e)
        {
            if (_isVerifying)
            {
                // The entry is trimmed before comparing, so surrounding spaces are ignored: " 1234
                // " matches a stored "1234".
                var pin = _pinEntry.Text.Trim();
                if (pin == _pinValue)
                {
                    _isVerifying = false;
                    // _isVerifying is cleared before the callback runs, and the callback receives
                    // the PIN that matched.
                    _options.CallbackHandler(true, pin);
                }
                else
                {
                    // On a mismatch the screen stays in check mode and the typed entry is not
                    // cleared.
                    ShowAlert("Wrong PIN");
                }
            }
            else
            {
                var pin = _pinEntry.Text.Trim();
                // After Trim, exactly four digits pass.
                if (pin.Length == 4 && pin.All(char.IsDigit))
                {
                    // A valid first entry becomes _pinValue and the screen moves to the confirm
                    // step, so the next press runs the compare branch above. Entering 1234 and
                    // then 1234 calls back with (true, "1234"); entering 1234 and then 4321 shows
                    // Wrong PIN.
                    _isVerifying = true;
                    _lockTitle.Text = EDIT_VERIFY_LABEL_TEXT;
                    _pinValue = pin;
                    _pinEntry.Text = "";
                    _pinEntry.Placeholder = "";
                    if (_options.IsEditMode)
                    {
                        _setPinButton.SetTitle(EDIT_SAVE_TEXT, UIControlState.Normal);
                        _cancelPinButton.SetTitle(EDIT_BACK_TEXT, UIControlState.Normal);
                    }
                    else
                    {
                        _cancelPinButton.SetTitle(EDIT_CANCEL_TEXT, UIControlState.Normal);
                    }
                }
                else
                {
                    ShowAlert("Must be 4 digit PIN.");
                }
            }
        }

        /// <summary>
        /// Returns true whenever the options forbid cancelling. When they allow it, it returns true
        /// only while a PIN is being checked or confirmed.
        /// </summary>
        public bool CanCancel
        {
            get
            {
                if (_options.CanCancel)
                {
                    return _isVerifying == true;
                }
                else
                {
                    return true;
                }
            }
        }

        public void Cancel()
        {
            // When cancelling is not allowed, cancelling during setup switches back to checking
            // the stored PIN instead of closing, or without one starts the setup over.
            if (!_options.CanCancel && !_isVerifying)
            {
                _isVerifying = _options.VerificationPin != null;
                _setPinButton.SetTitle(_isVerifying ? CHECK_OK_TEXT : EDIT_SET_LABEL_TEXT, UIControlState.Normal);
                _lockTitle.Text = _isVerifying ? EDIT_VERIFY_LABEL_TEXT : EDIT_SET_LABEL_TEXT;
                // The compare target goes back to the stored PIN, or to null without one, so a
                // first entry typed during setup is dropped.
                _pinValue = _options.VerificationPin;
                _pinEntry.Text = "";
                _pinEntry.Placeholder = "";
                return;
            }
            // Reached when cancelling is allowed, or while a PIN is being checked or confirmed;
            // the caller gets a failed result with an empty PIN.
            _options.CallbackHandler(false, "");
        }

        public override UIModalPresentationStyle ModalPresentationStyle
        {
            // The getter returns FormSheet in every case, so UIKit presents this screen as a form
            // sheet.
            get { return UIModalPresentationStyle.FormSheet; }
        }

        [SecurityCritical]
        private void CancelPinButton_TouchUpInside(object sender, EventArgs e)
        {
            // If cancelling is not allowed, the callback is never reached in the else branch
            // because it returns early; the user is sent back to checking the stored PIN, or
            // without one to the start of the setup.
            if (!_options.CanCancel)
            {
                // With cancelling forbidden, only a press during setup in edit mode falls through
                // to the failed callback below, after logging; every other press resets the screen
                // and returns.
                if (!_isVerifying && _options.IsEditMode)
                {
                    Console.WriteLine("In progress");
                }
                else
                {
                    // This is the same reset as in Cancel: a stored PIN puts the screen back into
                    // check mode with Enter, and otherwise setup restarts under the Set PIN title.
                    _isVerifying = _options.VerificationPin != null;
                    _setPinButton.SetTitle(_isVerifying ? CHECK_OK_TEXT : EDIT_SET_LABEL_TEXT, UIControlState.Normal);
                    _lockTitle.Text = _isVerifying ? EDIT_VERIFY_LABEL_TEXT : EDIT_SET_LABEL_TEXT;
                    _pinValue = _options.VerificationPin;
                    _pinEntry.Text = "";
                    _pinEntry.Placeholder = "";
                    return;
                }
            }
            _options.CallbackHandler(false, "");
        }

        [SecuritySafeCritical]
        public override void ViewDidAppear(bool animated)
        {
            base.ViewDidAppear(animated);
            // Checking a PIN offers biometrics at once, unless the caller defers them.
            if (_isVerifying && !_options.DeferBiometricsID)
            {
                ShowTouchAuthentication();
            }
        }

        public override void ViewDidDisappear(bool animated)
        {
            base.ViewDidDisappear(animated);
            // Invalidating ends any biometric evaluation still pending on this context. Clearing
            // the flag lets ShowTouchAuthentication prompt again if the screen returns.
            _authContext?.Invalidate();
            _authContext = null;
            _isAuthIdVerificationVisible = false;
        }

        private void OnEnrollAlertClosed(UIAlertAction action)
        {
            // Without enrolled fingers the PIN is entered instead.
            _authContext = null;
            // Focusing the field brings up the keyboard for PIN entry.
            _pinEntry.BecomeFirstResponder();
        }

        [SecuritySafeCritical]
        private void OnResetSelected(UIAlertAction action)
        {
            // The device passcode lifts the lockout and stands in for the PIN.
            _authContext.EvaluatePolicy(LAPolicy.DeviceOwnerAuthentication, "Enter your passcode to continue", (bool success, NSError error) =>
            {
                // The reply arrives off the main thread, so the flag and the callback are handled
                // on it. On failure only the flag is cleared and the PIN screen stays.
                InvokeOnMainThread(() =>
                {
                    _isAuthIdVerificationVisible = false;
                    if (success)
                    {
                        _options.CallbackHandler(true, "");
                    }
                });
            });
        }

        private void ShowAlert(string title, string message, Action<UIAlertAction> cancelCallback)
        {
            var alertController = UIAlertController.Create(title, message, UIAlertControllerStyle.Alert);
            // With no callback supplied, OK closes only the alert; this screen stays until it is
            // passed or cancelled.
            alertController.AddAction(UIAlertAction.Create("OK", UIAlertActionStyle.Default, cancelCallback));
            PresentViewController(alertController, true, null);
            // While the biometric flag is set, the context is replaced, so the next EvaluatePolicy
            // in ShowTouchAuthentication or OnResetSelected runs on the new one.
            if (_isAuthIdVerificationVisible)
            {
                _authContext = new LAContext();
            }
        }

        private void ShowAlert(string message)
        {
            ShowAlert("", message, null);
        }

        [SecuritySafeCritical]
        public void ShowTouchAuthentication()
        {
            // Returns at once while a prompt is marked visible, so ViewDidAppear and outside
            // callers cannot stack prompts.
            if (_isAuthIdVerificationVisible)
            {
                return;
            }
            // When biometrics are deferred the flag stays false here, so the guard above does not
            // block later calls.
            if (!_options.DeferBiometricsID)
            {
                _isAuthIdVerificationVisible = true;
            }
            // The capability check runs on a throwaway context; on failure, authError holds the
            // reason that is tested below.
            NSError authError = new NSError();
            if (new LAContext().CanEvaluatePolicy(LAPolicy.DeviceOwnerAuthenticationWithBiometrics, out authError))
            {
                // An existing context is reused, including one that ShowAlert has just created.
                if (_authContext == null)
                {
                    _authContext = new LAContext();
                }
                NSString reason = new NSString("Provide fingerprint to continue");
                string biometryType = _authContext.BiometryType == LABiometryType.FaceId ? "Face ID" : "Touch ID";
                // The reply runs off the main thread, so the callback and the alerts are posted
                // back to it. Success reports (true, "") with no PIN, and on success or lockout
                // the visible flag stays set.
                _authContext.EvaluatePolicy(LAPolicy.DeviceOwnerAuthenticationWithBiometrics, reason, (bool success, NSError error) =>
                {
                    if (success)
                    {
                        InvokeOnMainThread(() =>
                        {
                            _options.CallbackHandler(true, "");
                        });
                    }
                    else if (error.Code == (long)LAStatus.TouchIDNotEnrolled)
                    {
                        // Clearing the flag lets biometrics be offered again later; the alert's OK
                        // then moves focus to the PIN field through OnEnrollAlertClosed.
                        _isAuthIdVerificationVisible = false;
                        InvokeOnMainThread(() =>
                        {
                            ShowAlert("Authentication failed with one or more incorrect attempts", string.Format("Please go to Settings -> ID -> {0} and add your fingerprint", biometryType), new Action<UIAlertAction>(OnEnrollAlertClosed));
                        });
                    }
                    else if (error.Code == (long)LAStatus.TouchIDLockout)
                    {
                        // Only a lockout shows the lockout alert; after any other failure, such as
                        // a user cancel, the PIN is entered instead.
                        InvokeOnMainThread(() =>
                        {
                            // _authContext is kept, so OnResetSelected asks for the device
                            // passcode on the same context.
                            UIAlertController resetAction = UIAlertController.Create(biometryType + " Error",
                                string.Format("{0} is currently disabled because you failed to authenticate 5 times. You may reset by entering your passcode.", biometryType), UIAlertControllerStyle.Alert);
                            resetAction.AddAction(UIAlertAction.Create("Reset", UIAlertActionStyle.Default, OnResetSelected));
                            PresentViewController(resetAction, true, null);
                        });
                    }
                });
                return;
            }
            // Reached when biometrics cannot be evaluated; the flag set above is not cleared on
            // these paths.
            if (authError.Code == (long)LAStatus.TouchIDNotEnrolled)
            {
                ShowAlert("No Fingerprints Registered", "There are no fingerprints configured on this device. To configure fingerprints go to the Settings app and select Touch ID & Passcode and enable at least one finger.", null);
                // Cleared after ShowAlert, which creates a new context whenever the flag is set,
                // so no context is kept.
                _authContext = null;
                return;
            }
            // Every other reason the capability check fails ends in this not-supported alert.
            ShowAlert("No Touch ID", "This device does not support Touch ID. We are sorry for the inconvenience.", null);
            _authContext = null;
        }
    }
}
