using System.Runtime.CompilerServices;
using Xamarin.Essentials;

namespace EltaTo.Managers
{
    public partial class ConfigurationManager
    {
        const string KEY_CONFIG_MODE = "configmode";

        /// <summary>
        /// 0 selects the Dev URLs, anything else the Prod ones; Prod unless stored otherwise.
        /// </summary>
        public int ConfigMode
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return Preferences.Get(KEY_CONFIG_MODE, 1);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                Preferences.Set(KEY_CONFIG_MODE, value);
                OnPropertyChanged();
            }
        }
    }
}
