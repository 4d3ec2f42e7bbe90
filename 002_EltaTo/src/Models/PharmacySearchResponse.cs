/*
 * Turns a pharmacy search JSON response into typed results. The response reads its status and
 * location from fixed field names. The result list, and every field of each result, are found by
 * paths in the current skin's pharmacy mapping. Assigning Results in the constructor builds the
 * list, and each entry reads its own fields from one JSON object. A result can also format its
 * address and build map links to its coordinates.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Newtonsoft.Json.Linq;
using static EltaTo.Constants;
using EltaTo.Interfaces;

namespace EltaTo.Models
{
    [Preserve(AllMembers = true)]
    public class PharmacySearchResponse
    {
        private JObject _result;
        private List<PharmacySearchResult> _results;
        private SearchLocation _location;
        public PharmacySearchResponse() { }
        public PharmacySearchResponse(JObject result)
        {
            _result = result;
            // Any assignment rebuilds the list from _result, so assigning null here is what parses
            // the results.
            Results = null;
        }

        /// <summary>
        /// Read from the current skin on every access, so results parsed later follow whatever
        /// mapping that skin holds at that time.
        /// </summary>
        public static SearchPharmacyApiMapping SearchMapping
        {
            get
            { return ApplicationSettings.Current.CurrentSkin.SearchMapping.PharmacyMapping; }

        }
        #region Public Properties
        public bool IsValid
        {
            // The status is lower-cased before the comparison, so "OK" and "ok" both count as
            // valid.
            get { return _result.Value<string>("status").ToLower().Equals("ok"); }
        }
        public SearchLocation Location
        {
            // Builds a new SearchLocation from the whole response on every read; nothing is
            // cached.
            get { return new SearchLocation(_result); }
        }

        public List<PharmacySearchResult> Results
        {
            get
            {
                return _results;
            }
            set
            {
                // The assigned value is ignored; when no response is wrapped, as after the
                // parameterless constructor, the list is left as it was.
                if (_result != null)
                {

                    _results = new List<PharmacySearchResult>();
                    JArray arr = _result.Get<JArray>(SearchMapping.Result);
                    // When the mapping path finds no array, Results becomes an empty list rather
                    // than null.
                    if (arr != null)
                    {
                        foreach (JObject item in arr)
                        {
                            _results.Add(new PharmacySearchResult(item));
                        }
                    }

                }

            }
        }
        public string Status
        {
            get { return _result.Value<string>("status"); }
        }
        #endregion
    }

    public class PharmacySearchResult
    {
        JObject _item;
        TextInfo _textInfo;
        #region Fields
        string _name;
        string _address1;
        string _address2;
        string _city;
        string _state;
        string _zip;
        string _phone;
        double? _latitude;
        double? _longitude;
        double? _distance;
        #endregion

        public PharmacySearchResult() { }
        /// <summary>
        /// Each field is read from the item by its path in the configured mapping.
        /// </summary>
        public PharmacySearchResult(JObject item)
        {
            _item = item;
            var mapping = PharmacySearchResponse.SearchMapping;
            Name = item.SafeGetValue<string>(mapping.Name);
            Address1 = item.SafeGetValue<string>(mapping.Address1);
            Address2 = item.SafeGetValue<string>(mapping.Address2);
            City = item.SafeGetValue<string>(mapping.City);
            State = item.SafeGetValue<string>(mapping.State);
            Zip = item.SafeGetValue<string>(mapping.Zip);
            Phone = item.SafeGetValue<string>(mapping.Phone);
            // Coordinates and distance stay null when the item lacks them.
            _latitude = item.SafeGetValue<double?>(mapping.Latitude);
            _longitude = item.SafeGetValue<double?>(mapping.Longitude);
            _distance = item.SafeGetValue<double?>(mapping.Distance);
        }

        #region Public Properties

        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;

            }
        }
        public string Address
        {
            get
            {
                // Address2 is left out when blank, so no double space appears. Example: "12 Main
                // St", City "Springfield", State "IL" and Zip "62701" give "12 Main St
                // Springfield, IL 62701".
                if (string.IsNullOrWhiteSpace(Address2))
                {
                    return Address1 + " " + City + ", " + State + " " + Zip;
                }
                else
                {
                    return Address1 + " " + Address2 + " " + City + ", " + State + " " + Zip;
                }
            }
        }
        public string Address1
        {
            get { return _address1; }
            set
            {
                _address1 = value;

            }
        }
        public string Address2
        {
            get { return _address2; }
            set
            {
                _address2 = value;

            }
        }
        public string City
        {
            get { return _city; }
            set
            {
                _city = value;

            }
        }
        public string State
        {
            get { return _state; }
            set
            {
                _state = value;

            }
        }
        public string Zip
        {
            get { return _zip; }
            set
            {
                _zip = value;

            }
        }
        public string Phone
        {
            get { return _phone; }
            set
            {
                _phone = value;

            }
        }
        public double Latitude
        {
            // The coordinate must be present, because casting an empty nullable throws
            // InvalidOperationException.
            get { return (double)_latitude; }
            set { _latitude = value; }
        }
        public double Longitude
        {
            get { return (double)_longitude; }
            set { _longitude = value; }
        }
        /// <summary>
        /// The coordinates are formatted with the invariant culture, so the "lat,long" pair keeps
        /// its point decimals whatever the device's locale.
        /// </summary>
        public string GoogleGeoLink
        {
            // A missing coordinate is formatted as an empty string.
            get { return string.Format(CultureInfo.InvariantCulture, "http://maps.google.com/maps?daddr={0},{1}", _latitude, _longitude); }
        }
        public string AppleGeoLink
        {
            get { return string.Format(CultureInfo.InvariantCulture, "http://maps.apple.com/?daddr={0},{1}", _latitude, _longitude); }
        }
        public double Distance
        {
            get { return (double)_distance; }
            set { _distance = value; }
        }
        /// <summary>
        /// Example: a distance of 10 gives 6.21371, and a missing distance gives 0 instead of
        /// throwing as Distance does.
        /// </summary>
        public double DistanceInMiles
        {
            // convert KM to Miles
            get { return (_distance * .621371) ?? 0; }
        }

        #endregion
    }
}
