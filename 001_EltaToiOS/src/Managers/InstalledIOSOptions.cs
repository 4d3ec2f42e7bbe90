using System;

namespace EltaTo.iOS.Managers
{
    /// <summary>
    /// Options of this installation of the app.
    /// </summary>
    public static class InstalledIOSOptions
    {
        public static Guid UserUniqueTransactionId { get; set; }
    }
}
