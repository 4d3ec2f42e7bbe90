using System;
using System.Collections.Generic;
using UIKit;
using EltaTo.Models;
using EltaTo.Utilities;
using EltaTo.DependencyInjection;
using EltaTo.Analytics;
using EltaTo.iOS.Services;
using CoreGraphics;
using Constants.UI;
using Foundation;
using Constants.Analytics;
using EltaTo.future;

namespace EltaTo.iOS.Models
{
	public partial class SearchSource : UITableViewSource
	{
        #region Variables

        RootViewController _rootView = null;
        WebSearchResult _searchResults = null;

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
                // Before any results are set this does nothing, so saved words given earlier are
                // not filtered out of later results.
                if (_searchResults != null)
                {
                    foreach (UserSearchWord word in value)
                    {
                        // Only the first result per saved title is removed; later duplicates with
                        // the same title stay.
                        var itemToRemove = _searchResults.Results.Find(item => item.Title == word.Title);

                        if (itemToRemove != null)
                        {
                            _searchResults.Results.Remove(itemToRemove);
                        }
                    }
                }
            }
        }

        #endregion

        #region Table View Source Overrides

        /// <summary>
        /// async void: exceptions from WebSearch are not seen by UIKit or any caller.
        /// </summary>
        public async override void RowSelected(UITableView tableView, Foundation.NSIndexPath indexPath)
        {
            // A null TitleText throws here, before the item is handled.
            AnalyticsService.Current.TrackAppEvent(new AnalyticEvent() { Category = AnalyticConstants.CategoryDrugPage, Action = AnalyticConstants.ActionSearch, Label = ((SearchWebItem)GetItem(indexPath.Row)).TitleText.Value, Value = string.Empty });

            SearchWebItem selectedItem = (SearchWebItem)GetItem(indexPath.Row);
            
            if (selectedItem.IsAuxiliary)
            {
                // Single quotes are encoded as %27 and the query is limited to one site.
                await _rootView.WebSearch(selectedItem.TitleText.Value.Replace("'","%27")+ " site: medinfo.example");
            }
            else
            {
                _rootView.LoadPage(selectedItem.TitleText.Value, selectedItem.Url);
            }
        }

        #endregion
    }
}
