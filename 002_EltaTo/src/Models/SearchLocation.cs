/*
 * Reads a search's latitude, longitude and radius from the response's nested searchLocation object
 * and returns 0 for any of them that is missing.
 */
using Newtonsoft.Json.Linq;
using static EltaTo.Constants;

namespace EltaTo.Models
{
    /// <summary>
    /// The centre and radius of a pharmacy search, from the response's "searchLocation".
    /// </summary>
    public class SearchLocation
    {
        JObject _item;
        double? _longitude;
        double? _latitude;
        double? _radius;

        public SearchLocation() { }
        public SearchLocation(JObject item)
        {
            _item = item;
            // This is null when item is null or when searchLocation is not a JSON object.
            var location = item?["searchLocation"] as JObject;
            _latitude = location.SafeGetValue<double?>("latitude");
            _longitude = location.SafeGetValue<double?>("longitude");
            _radius = location.SafeGetValue<double?>("radius");
        }
        public double Latitude
        {
            // A missing value reads as 0, so it cannot be told apart from a real 0.
            get { return _latitude ?? 0; }
            set { _latitude = value; }
        }
        public double Longitude
        {
            get { return _longitude ?? 0; }
            set { _longitude = value; }
        }
        public double Radius
        {
            get { return _radius ?? 0; }
            set { _radius = value; }
        }
    }
}
