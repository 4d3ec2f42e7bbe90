using System;

namespace EltaTo.iOS.WebControllers
{
    /// <summary>
    /// Reported to App Center for each memory warning a web screen receives.
    /// </summary>
    public class MemoryWarningException : Exception
    {
        public MemoryWarningException() : base("Memory warning")
        {
        }
    }
}
