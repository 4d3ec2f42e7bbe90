using EltaTo.Analytics;
using EltaTo.Managers;
using Xamarin.Essentials;

namespace EltaTo.Helpers
{
    /// <summary>
    /// Device helper
    /// </summary>
    public class DeviceHelper
    {
        /// <summary>
        ///  Device Diagnostics Message
        /// </summary>
        public static string DeviceDiagnostics
        {
            get
            {
                // Always the same fixed text, whatever the device state.
                return "Failed : Device Connectivity";
            }
        }
    }
}
