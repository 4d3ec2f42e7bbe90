using System;
using System.Linq;
using Newtonsoft.Json;
using Xamarin.Essentials;
using System.ComponentModel;
using System.Text.RegularExpressions;

namespace EltaTo
{
    /// <summary>
    /// Members are kept for the linker and only properties marked JsonProperty are read from JSON;
    /// the raw url and icon values are reachable only through Url, Icon and CleanLabel.
    /// </summary>
    [Preserve(AllMembers = true)]
    [JsonObject(MemberSerialization.OptIn)]
    public class WebApplication
    {
        /// <summary>
        /// Parameterless constructor for deserialization; fields keep their defaults until JSON
        /// fills them.
        /// </summary>
        public WebApplication()
        { }

        #region members

        private int _id;
        private string _label;
        private string _description;
        private string _subUrl;
        /// <summary>
        /// Used inside Icon only when the local icon in _subIcon is blank or whitespace.
        /// </summary>
        private string _remoteIcon;
        private bool _isNew;
        private string _subIcon;
        private int _ordinalConsumer;
        private int _ordinalProfessional;

        #endregion members

        #region properties

        [JsonProperty("id")]
        public int Id { get { return _id; } set { _id = value; } }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("isAppSpecific")]
        public bool IsAppSpecific { get; set; }

        [JsonProperty("label")]
        public string Label { get { return _label; } set { _label = value; } }

        [JsonProperty("description")]
        public string Description { get { return _description; } set { _description = value; } }

        [JsonProperty("url")]
        public string SubUrl { get { return _subUrl; } set { _subUrl = value; } }

        [JsonProperty("remoteIcon")]
        public string RemoteIcon { set { _remoteIcon = value; } }

        [JsonProperty("isNew")]
        public bool IsNew { get { return _isNew; } set { _isNew = value; } }

        [JsonProperty("localIcon")]
        public string SubIcon { set { _subIcon = value; } }

        [JsonProperty("ordinalConsumer")]
        public int OrdinalConsumer { get { return _ordinalConsumer; } set { _ordinalConsumer = value; } }

        [JsonProperty("ordinalProfessional")]
        public int OrdinalProfessional { get { return _ordinalProfessional; } set { _ordinalProfessional = value; } }

        public string Url
        {
            get
            {
                var url = this._subUrl;

                // A relative path (no shop host and no scheme in it) gets the configured base URL
                // put in front, e.g. "/rx" becomes "{BaseUrl}/rx". A null _subUrl throws here.
                if (!url.Contains("shop.example") && !url.Contains("://"))
                {
                    url = $"{Api.Configuration.Current[Key.BaseUrl]}{url}";
                }

                // A link on any of the listed hosts gets the configured base URL in its place.
                if (url.Contains("shop.example") || url.Contains("staging.agency.example"))
                {
                    url = url.Replace("https://www.shop.example", $"{Api.Configuration.Current[Key.BaseUrl]}");
                    url = url.Replace("http://www.shop.example", $"{Api.Configuration.Current[Key.BaseUrl]}");
                    url = url.Replace("https://shop.example", $"{Api.Configuration.Current[Key.BaseUrl]}");
                    url = url.Replace("http://shop.example", $"{Api.Configuration.Current[Key.BaseUrl]}");
                    // Only the http form of the staging hosts is listed, so an https staging link
                    // enters this block but comes out unchanged.
                    url = url.Replace("http://staging.agency.example", $"{Api.Configuration.Current[Key.BaseUrl]}");
                    url = url.Replace("http://www.staging.agency.example", $"{Api.Configuration.Current[Key.BaseUrl]}");
                    url = url.Replace("http://shop.staging.agency.example", $"{Api.Configuration.Current[Key.BaseUrl]}");
                    url = url.Replace("http://dev.www.shop.example", $"{Api.Configuration.Current[Key.BaseUrl]}");
                }

                return url;
            }
        }

        public string Icon
        {
            get
            {
                var icon = !string.IsNullOrWhiteSpace(this._subIcon) ? this._subIcon : this._remoteIcon;
                if (!string.IsNullOrWhiteSpace(icon))
                {
                    // Matches the icon text against each entry's Label exactly, case included;
                    // with no match the text itself is used as the icon name.
                    var lookup = Icon2.Data.FirstOrDefault(d => string.Compare(d.Label, icon) == 0);
                    icon = lookup != null ? lookup.Icon : icon;
                }
                else
                {
                    // Both icon values are blank or whitespace, so a fixed default icon class is
                    // returned.
                    icon = "fas fa-sparkles";
                }
                return icon;
            }
        }

        public string CleanLabel
        {
            get
            {
                // Matches a literal backslash, a u and four hex digits in the text, not a
                // character that is already decoded.
                var regex = new Regex(@"\\u([0-9A-F]{4})", RegexOptions.IgnoreCase);
                return regex.Replace(_label ?? _description ?? string.Empty, match => string.Empty + (char)Convert.ToInt16(match.Groups[1].Value, 16));
            }
        }

        #endregion properties
    }
}
