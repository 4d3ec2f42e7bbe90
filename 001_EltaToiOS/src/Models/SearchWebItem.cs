using Foundation;
using EltaTo.Models;

namespace EltaTo.iOS.Models
{
    /// <summary>
    /// Holds one search row; the constructor taking a result fills only TitleText, and Title,
    /// Subtitle and Url stay null.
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
            _isAuxiliary = false;
            // A null source.Title probably makes the NSAttributedString constructor throw.
            _titleText = new NSAttributedString(source.Title);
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
        /// Rows use this for display and selection, not Title.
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
