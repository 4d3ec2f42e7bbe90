using Foundation;
using EltaTo.Models;

namespace EltaTo.iOS.Models
{
    /// <summary>
    /// Holds one search row; the constructor taking a result copies its title, subtitle, url and
    /// auxiliary flag.
    /// </summary>
    public class SearchWebItem
    {
        private bool _isAuxiliary;
        private string _subtitle;
        private string _title;
        private string _url;

        private NSAttributedString _titleText;

        public SearchWebItem()
        {
            _isAuxiliary = false;
            // Starts with an empty attributed string rather than null so TitleText.Value can be
            // read.
            _titleText = new NSAttributedString(string.Empty);
        }

        public SearchWebItem(WebSearchResultItem source)
        {
            _isAuxiliary = source.IsAuxiliary;
            _title = source.Title;
            _subtitle = source.Subtitle;
            _url = source.Url;
            _titleText = new NSAttributedString(source.Title ?? string.Empty);
        }

        #region Properties

        public bool IsAuxiliary
        {
            get
            {
                return _isAuxiliary;
            }
            set
            {
                _isAuxiliary = value;
            }
        }

        public string Subtitle
        {
            get
            {
                return _subtitle;
            }
            set
            {
                _subtitle = value;
            }
        }

        public string Title
        {
            get
            {
                return _title;
            }
            set
            {
                _title = value;
            }
        }

        public string Url
        {
            get
            {
                return _url;
            }
            set
            {
                _url = value;
            }
        }

        /// <summary>
        /// The row's title as the cell shows it.
        /// </summary>
        public string Term => _title;

        /// <summary>
        /// The row's subtitle as the cell shows it.
        /// </summary>
        public string Source => _subtitle;

        /// <summary>
        /// Rows use this for selection, not Title.
        /// </summary>
        public NSAttributedString TitleText
        {
            get
            {
                return _titleText;
            }
            set
            {
                _titleText = value;
            }
        }

        #endregion
    }
}
