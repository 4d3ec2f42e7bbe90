using System;

namespace EltaTo.Helpers
{
    /// <summary>
    /// Class LocationHelper.
    /// </summary>
    public class LocationHelper
    {
        /// <summary>
        /// Radius of the earth in kilometers
        /// </summary>
        public const int RADIUS_EARTH = 6378;

        /// <summary>
        /// Factor for converting degrees to radians
        /// </summary>
        public const double DEGREES_TO_RADIANS = 0.017453292519943295; //(Math.PI/180);

        /// <summary>
        /// Factor for converting radians to degrees
        /// </summary>
        public const double RADIANS_TO_DEGREES = 57.29577951308232;  //(180/Math.PI);
    }
}
