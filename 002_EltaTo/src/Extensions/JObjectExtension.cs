using System;
using Newtonsoft.Json.Linq;

namespace EltaTo.Extensions
{
    /// <summary>
    /// JObject extension methods
    /// </summary>
    public static class JObjectExtension
    {
        /// <summary>
        /// Sets a property value
        /// </summary>
        /// <param name="jObject"></param>
        /// <param name="map"></param>
        /// <param name="value"></param>
        public static void SetProperty(this JObject jObject, string map, object value)
        {
            // A null value leaves the object untouched, so no property is added or cleared.
            if (value == null)
                return;

            // A map of "/" or an empty map has no property segment and also changes nothing.
            if (!string.IsNullOrEmpty(map) && map != "/")
            {
                var mapParts = map.Split('/');
                // The map starts with '/', so index 0 is empty. For example, "/about/info" splits
                // to ["", "about", "info"] and the property is "about".
                var property = mapParts[1];

                // A missing property is added as a string at this level even when the map has
                // deeper segments.
                if (jObject[property] == null)
                {
                    jObject.Add(property, value.ToString());
                    return;
                }

                if (mapParts.Length == 2)
                    jObject[property] = value.ToString(); //aka: {0} = "Something Like This"
                else
                    // ReSharper disable ConditionIsAlwaysTrueOrFalse
                    // This can be true when the map is not default, 
                    // aka: /about/info/{0} or /{0} (for screenshot and photo)
                    if (mapParts.Length > 2)
                {
                    // Rebuilds the rest of the path. For example, "/about/info/x" gives nextMap
                    // "/info/x".
                    var nextMap = string.Format(
                        "/{0}",
                        string.Join("/", mapParts, 2, mapParts.Length - 2)
                    );

                    //default Xamarin json uri arguments are // but this can be / with Unix
                    if (jObject[property].GetType() != typeof(JValue))
                        SetProperty(
                            (JObject) jObject[property],
                            nextMap,
                            value
                        );
                }
            }
        }
    }
}
