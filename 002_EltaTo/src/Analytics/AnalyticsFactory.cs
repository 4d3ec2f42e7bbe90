using System;
using EltaTo.Interfaces;

namespace EltaTo.Analytics
{
    /// <summary>
    /// Factory for Analytic service
    /// </summary>
    public static class AnalyticsFactory
    {
        /// <summary>
        /// Analytics Service Function
        /// </summary>
        private static Func<IAnalyticsService> _create;

        /// <summary>
        /// Creates an analytics service instance
        /// </summary>
        public static Func<IAnalyticsService> Create
        {
            set
            {
                // Only the first non-null assignment takes effect. Later assignments are ignored,
                // so the first registered service factory stays in place.
                if (_create == null)
                    _create = value;
            }
        }
    }
}
