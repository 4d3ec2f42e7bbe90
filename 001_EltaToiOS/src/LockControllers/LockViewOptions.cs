/*
 * Plain settings handed to LockSetViewController to choose its mode, titles, biometric timing and
 * where results go; each property wraps one private field with no checks.
 */
using System;
using UIKit;

namespace EltaTo.iOS.LockControllers
{
    public class LockViewOptions
    {
        private bool _isEditMode;
        private bool _canCancel;
        private string _verificationPin;
        private bool _deferBiometricsID;
        private Action<bool, string> _callbackHandler;

        public bool IsEditMode
        {
            get { return _isEditMode; }
            set { _isEditMode = value; }
        }

        public bool CanCancel
        {
            get { return _canCancel; }
            set { _canCancel = value; }
        }

        /// <summary>
        /// Null starts the screen in PIN setup; any other value is the PIN that a check must match.
        /// </summary>
        public string VerificationPin
        {
            get { return _verificationPin; }
            set { _verificationPin = value; }
        }

        public bool DeferBiometricsID
        {
            get { return _deferBiometricsID; }
            set { _deferBiometricsID = value; }
        }

        /// <summary>
        /// Called with (true, PIN) after a match, (true, empty) after biometrics or passcode, and
        /// (false, empty) on cancel.
        /// </summary>
        public Action<bool, string> CallbackHandler
        {
            get { return _callbackHandler; }
            set { _callbackHandler = value; }
        }
    }
}
