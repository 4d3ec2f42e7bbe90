/*
 * Holds a native sysctlbyname binding, the sysctl key it can be queried with, and a read-only
 * Version property.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;

namespace EltaTo.iOS.Helpers
{
    public static class Hardware
    {
        public const string HardwareProperty = "hw.machine";

        /// <summary>
        /// Imported from libSystem; the property name is marshalled as a null-terminated ANSI
        /// string.
        /// </summary>
        [DllImport("/usr/lib/libSystem.dylib")]
        internal static extern int sysctlbyname([MarshalAs(UnmanagedType.LPStr)] string property, IntPtr output, IntPtr oldLen, IntPtr newp, uint newlen);

        public static string Version { get; }
    }
}
