using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using EltaTo.Constants;
using EltaTo.Interfaces;

namespace EltaTo.Models
{
	[Preserve(AllMembers = true)]
    public class WebSearchResult
    {
        private JObject _result;

        private List<WebSearchResultSection> _results;

		private string _query;

		private int? _count;

		public WebSearchResult() { }

        public WebSearchResult(JObject result) { }

		/// <summary>
		/// Uses the skin's top-level search mapping, unlike pharmacies, which use its
		/// PharmacyMapping.
		/// </summary>
		public static SearchApiMapping SearchMapping
		{
			get
			{ return ApplicationSettings.Current.CurrentSkin.SearchMapping; }

		}

		#region Public Properties

		/// <summary>
		/// Reads the "status" key, not a query key; it throws when _result is null.
		/// </summary>
		public string Query
		{
			get { return _result.Value<string>("status"); }
		}

		/// <summary>
		/// The explicit int cast throws if "status" is missing or is not numeric.
		/// </summary>
		public int Count
		{
			get { return (int)_result["status"]; }
		}

		public List<WebSearchResultSection> Results
		{
			get
			{
				return _results;
			}
			// The assigned value is discarded; the list is rebuilt from _result and left unchanged
			// when _result is null.
			set
			{
                if (_result != null)
                {

                    _results = new List<WebSearchResultSection>();

                    // Each array element must be a JObject, or the foreach cast throws.
                    var array = _result.Get<JArray>(SearchMapping.Result);
                    if (array != null)
                    {
                        foreach (JObject obj in array)
                            _results.Add(new WebSearchResultSection(obj));
                    }

                }
            }
        }
        #endregion

    }

    public class WebSearchResultSection
    {
        JObject _section;
        string _heading;

        List<WebSearchResultItem> _items;

        public WebSearchResultSection() { }
        public WebSearchResultSection(JObject section) { }
        public string Heading
        {
            set { _heading = value; }
        }

		public List<WebSearchResultItem> Items
		{
			// Ignores value and reads _section["items"]; this throws when _section is null or has
			// no "items".
			set 
			{ 
				_items = new List<WebSearchResultItem>();
                foreach (JObject item in _section["items"])
                    _items.Add(new WebSearchResultItem(item));
            }
        }
    }
    /// <summary>
    /// Write-only item; nullable backing fields record whether a flag was ever assigned.
    /// </summary>
    public class WebSearchResultItem
    {
        JObject _item;
        string _title;
        string _subtitle;
        string _url;
        bool?  _isAuxiliary;
        bool? _ignore;

        public WebSearchResultItem() { }
        public WebSearchResultItem(JObject item) { }

        public string Title
        {
            set
            {
                _title = value;

            }
        }

        public string Subtitle
        {
            set
            {
                _subtitle = value;

            }
        }

        public string Url
        {
            set
            {
                _url = value;

            }
        }

        public bool IsAuxiliary
        {
            set
            {
                _isAuxiliary = value;

            }
        }

        public bool Ignore
        {
            set
            {
                _ignore = value;

            }
        }
    }
}
