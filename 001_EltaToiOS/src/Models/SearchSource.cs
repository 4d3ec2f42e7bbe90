/*
 * Feeds the search table of a RootViewController. The rows are the saved search words followed by
 * each item of each result section. They are rebuilt from the two fields every time Items is read,
 * so RowsInSection, GetCell and RowSelected each work on a fresh list. Setting SavedSearchWords
 * also strips matching items from the stored results. Selecting a row logs an analytics event,
 * then runs a new web search for auxiliary items or loads the item's page for the rest.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UIKit;
using EltaTo.Models;
using EltaTo.Utilities;
using EltaTo.Analytics;
using EltaTo.iOS.Services;
using CoreGraphics;
using Foundation;
using Constants.Analytics;
using EltaTo.future;
using EltaTo.iOS.Views;

namespace EltaTo.iOS.Models
{
	public partial class SearchSource : UITableViewSource
	{
        #region Variables

        RootViewController _rootView = null;
        WebSearchResult _searchResults = null;
        /// <summary>
        /// Starts empty, so Items works before any words are set.
        /// </summary>
        List<UserSearchWord> _savedSearchWords = new List<UserSearchWord>();

        #endregion

        #region Constructor/Destructor

        public SearchSource (RootViewController rootView)
        {
            _rootView = rootView;
        }

        #endregion

        #region Properties

        public WebSearchResult SearchResults
        {
            set
            {
                _searchResults = value;
            }
        }
        public List<UserSearchWord> SavedSearchWords
        {
            set
            {
                // The words are listed above the results. Before any results are set nothing is
                // filtered, so saved words given earlier are not filtered out of later results.
                _savedSearchWords = value ?? new List<UserSearchWord>();
                if (_searchResults != null)
                {
                    foreach (UserSearchWord word in _savedSearchWords)
                    {
                        // Matching compares an item's Title with the word's Title, while the saved
                        // rows display word.Word. For each word only the first match is removed,
                        // so a second item with the same title stays.
                        var itemToRemove = _searchResults.Results.SelectMany(section => section.Items).FirstOrDefault(item => item.Title == word.Title);

                        if (itemToRemove != null)
                        {
                            // Remove works by reference, so only the section holding that item
                            // changes. The sections of the stored WebSearchResult are edited in
                            // place.
                            _searchResults.Results.ForEach(section => section.Items.Remove(itemToRemove));
                        }
                    }
                }
            }
        }

        #endregion

        #region Items

        /// <summary>
        /// The rows: the saved words first, then the items of every result section in order.
        /// </summary>
        List<SearchWebItem> Items
        {
            get
            {
                var words = _savedSearchWords.Select(word => new SearchWebItem { Title = word.Word, Subtitle = "Saved search", Url = word.Url, TitleText = new NSAttributedString(word.Word) });
                // With no results set, only the saved-word rows are produced.
                var results = (_searchResults?.Results ?? new List<WebSearchResultSection>()).SelectMany(section => section.Items).Select(item => new SearchWebItem(item));
                // For example, two saved words and sections of three and one items give six rows,
                // and row 2 is the first item of the first section.
                return words.Concat(results).ToList();
            }
        }

        /// <summary>
        /// A row past the end gives null instead of throwing.
        /// </summary>
        public object GetItem(int row)
        {
            return Items.ElementAtOrDefault(row);
        }

        #endregion

        #region Table View Source Overrides

        public override nint RowsInSection(UITableView tableview, nint section)
        {
            return Items.Count;
        }

        public override UITableViewCell GetCell(UITableView tableView, NSIndexPath indexPath)
        {
            // SearchCell.CellId must already be registered with the table, since the index-path
            // form of dequeue requires it.
            var cell = (SearchCell)tableView.DequeueReusableCell(SearchCell.CellId, indexPath);
            cell.UpdateData((SearchWebItem)GetItem(indexPath.Row));
            return cell;
        }

        public async override void RowSelected(UITableView tableView, Foundation.NSIndexPath indexPath)
        {
            // The item is fetched again below, and each fetch rebuilds Items.
            AnalyticsService.Current.TrackAppEvent(new AnalyticEvent() { CategoryName = AnalyticConstants.CategoryDrugPage, Action = AnalyticConstants.ActionSearch, Label = ((SearchWebItem)GetItem(indexPath.Row)).TitleText.Value, Value = null });

            SearchWebItem selectedItem = (SearchWebItem)GetItem(indexPath.Row);
            
            if (selectedItem.IsAuxiliary)
            {
                // Apostrophes become %27 and a site restriction is appended, e.g. "Crohn's" is
                // sent as "Crohn%27s" followed by " site: " and the site name.
                await _rootView.WebSearch(selectedItem.TitleText.Value.Replace("'","%27")+ " site: medinfo.example");
            }
            else
            {
                // Saved words also end up here, because their rows are built with IsAuxiliary
                // false, and they open their stored Url.
                _rootView.LoadPage(selectedItem.TitleText.Value, selectedItem.Url);
            }
        }

        #endregion
    }
}
