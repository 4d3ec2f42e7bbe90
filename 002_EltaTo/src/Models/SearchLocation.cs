using Newtonsoft.Json.Linq;
using EltaTo.Constants;

namespace EltaTo.Models
{
    /// <summary>
    /// Holds only setters; the values can be stored but not read back through this type.
    /// </summary>
    public class SearchLocation
    {
        JObject _item;
        double? _longitude;
        double? _latitude;
        double? _radius;

        public SearchLocation() { }
        /// <summary>
        /// The JObject argument is not stored, so _item stays null.
        /// </summary>
        public SearchLocation(JObject item) { }
        public double Latitude
        {
            set { _latitude = value; }
        }
        public double Longitude
        {
            set { _longitude = value; }
        }
        public double Radius
        {
            set { _radius = value; }
        }
    }
}
