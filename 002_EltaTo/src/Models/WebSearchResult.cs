/*
 * Turns a web search JSON response into sections of items and finds every value by a path in the
 * current skin's search mapping. The response reads its query and count, and assigning Results
 * then builds one section for each object in the result array. Each section reads its heading.
 * When its Items is assigned, it builds its items and drops any that match an ignore attribute in
 * the mapping.
 */
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using static EltaTo.Constants;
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

        public WebSearchResult(JObject result)
        {
            _result = result;
            _query = result.SafeGetValue<string>(SearchMapping.Query);
            _count = result.SafeGetValue<int?>(SearchMapping.Count);
            // Any assignment to Results parses the sections from _result, so assigning null here
            // still fills the list.
            Results = null;
        }

		public static SearchApiMapping SearchMapping
		{
			get
			{ return ApplicationSettings.Current.CurrentSkin.SearchMapping; }

		}

		#region Public Properties

		/// <summary>
		/// Read by the mapping's query path.
		/// </summary>
		public string Query
		{
			get { return _query; }
		}

		/// <summary>
		/// Read by the mapping's count path; zero when it is missing.
		/// </summary>
		public int Count
		{
			get { return _count ?? 0; }
		}

		public List<WebSearchResultSection> Results
		{
			get
			{
				return _results;
			}
			set
			{
                if (_result != null)
                {

                    _results = new List<WebSearchResultSection>();

                    var array = _result.Get<JArray>(SearchMapping.Result);
                    // A missing result array gives an empty list, not null.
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
        public WebSearchResultSection(JObject section)
        {
            _section = section;
            Heading = section.SafeGetValue<string>(WebSearchResult.SearchMapping.Section.Heading);
            // As with Results, any assignment to Items parses the section, so this fills the item
            // list.
            Items = null;
        }

        public string Heading
        {
            get { return _heading; }
            set { _heading = value; }
        }

		public List<WebSearchResultItem> Items
		{
			get { return _items; }
			// Ignores value and reads the section's items by the mapping's path, leaving out the
			// items that the mapping says to ignore.
			set 
			{ 
				_items = new List<WebSearchResultItem>();
                // A missing items array is replaced by an empty one, so Items ends up empty.
                foreach (JObject item in _section.Get<JArray>(WebSearchResult.SearchMapping.Section.Items) ?? new JArray())
                {
                    var resultItem = new WebSearchResultItem(item);
                    if (!resultItem.Ignore)
                        _items.Add(resultItem);
                }
            }
        }
    }
    /// <summary>
    /// Nullable backing fields record whether a flag was ever assigned.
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
        public WebSearchResultItem(JObject item)
        {
            _item = item;
            var mapping = WebSearchResult.SearchMapping.Item;
            Title = item.SafeGetValue<string>(mapping.Title);
            Subtitle = item.SafeGetValue<string>(mapping.Subtitle);
            Url = item.SafeGetValue<string>(mapping.Url);
            // The flag is read as a non-nullable bool, so this constructor always assigns it.
            IsAuxiliary = item.SafeGetValue<bool>(mapping.AuxiliaryLink);
            // An item is ignored when a mapping attribute with a string value equals the item's
            // string at that attribute's key; non-string values never match, and with no attribute
            // list nothing is ignored. Example: attribute ("type", "ad") drops an item whose type
            // is "ad" and keeps one whose type is "news".
            Ignore = (mapping.IgnoreItemAttributes ?? new List<KeyValuePair<string, object>>())
                .Exists(attribute => attribute.Value is string value && item.SafeGetValue<string>(attribute.Key) == value);
        }

        public string Title
        {
            get { return _title; }
            set
            {
                _title = value;

            }
        }

        public string Subtitle
        {
            get { return _subtitle; }
            set
            {
                _subtitle = value;

            }
        }

        public string Url
        {
            get { return _url; }
            set
            {
                _url = value;

            }
        }

        public bool IsAuxiliary
        {
            // A flag that was never assigned reads as false.
            get { return _isAuxiliary ?? false; }
            set
            {
                _isAuxiliary = value;

            }
        }

        public bool Ignore
        {
            get { return _ignore ?? false; }
            set
            {
                _ignore = value;

            }
        }
    }
}
