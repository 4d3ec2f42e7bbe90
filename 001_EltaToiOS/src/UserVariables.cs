using System.Threading.Tasks;
using Xamarin.Essentials;
using static EltaTo.Settings;

namespace EltaTo.iOS
{
    /// <summary>
    /// The user's lock and premium state as the settings screen changes it, kept with the core's
    /// settings and preferences.
    /// </summary>
    public partial class UserVariables
    {
        static UserVariables _current;

        public static UserVariables Current
        {
            get
            {
                return _current ?? (_current = new UserVariables());
            }
        }

        /// <summary>
        /// Turning the lock screen off clears the stored PIN, unless only for now (temporary); a
        /// PIN is set on through the PIN screen.
        /// </summary>
        public void SetLockScreen(bool isEnabled, bool isTemporary)
        {
            if (!isEnabled && !isTemporary)
            {
                Settings.Current.PinValue = null;
            }
        }

        /// <summary>
        /// True when the PIN given is the stored one.
        /// </summary>
        public Task<bool> ReleasePremiumLockScreen(string pin)
        {
            return Task.FromResult(!string.IsNullOrWhiteSpace(pin) && pin == Settings.Current.PinValue);
        }

        /// <summary>
        /// Keeps the premium flag under its setting name, unless only for now (temporary).
        /// </summary>
        public void SetIsPremium(bool isPremium, bool isTemporary)
        {
            if (!isTemporary)
            {
                Preferences.Set(ApplicationSetting.IS_PREMIUM_ENABLED_NAME, isPremium);
            }
        }
    }
}
