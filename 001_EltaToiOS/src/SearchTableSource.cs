using System;
using System.Collections.Generic;
using EltaTo.Models;
using EltaTo.iOS.Models;
using Foundation;
using UIKit;

namespace EltaTo.iOS
{
    /// <summary>
    /// The data source of the pharmacy list. The rows and cells come from the PharmaciesSource
    /// that the table has as its delegate, which knows the screen for the cells' buttons.
    /// </summary>
    public class SearchTableSource : UITableViewDataSource
    {
        public SearchTableSource(List<Location> pharmacies)
        {
        }

        public override nint RowsInSection(UITableView tableView, nint section)
        {
            return (tableView.WeakDelegate as PharmaciesSource)?.RowsInSection(tableView, section) ?? 0;
        }

        public override UITableViewCell GetCell(UITableView tableView, NSIndexPath indexPath)
        {
            return (tableView.WeakDelegate as PharmaciesSource)?.GetCell(tableView, indexPath);
        }
    }

    /// <summary>
    /// The list when no pharmacy is near: its one row says so.
    /// </summary>
    public class SearchGeneralTableSource : SearchTableSource
    {
        public SearchGeneralTableSource(List<Location> pharmacies) : base(pharmacies)
        {
        }
    }

    /// <summary>
    /// The pharmacies of a search; selecting one centres its pin and shows it on the card.
    /// </summary>
    public class SearchTableDelegate : PharmaciesSource
    {
        readonly DiscountCardViewController _viewController;

        public SearchTableDelegate(List<Location> pharmacies, DiscountCardViewController viewController) : base(viewController)
        {
            _viewController = viewController;
            Results = pharmacies.ConvertAll(p => p.Pharmacy);
        }

        public override void RowSelected(UITableView tableView, NSIndexPath indexPath)
        {
            base.RowSelected(tableView, indexPath);
            _viewController.ShowPharmacy(indexPath.Row);
        }
    }

    public class SearchGeneralTableDelegate : PharmaciesSource
    {
        public SearchGeneralTableDelegate(List<Location> pharmacies, DiscountCardViewController viewController) : base(viewController)
        {
            Status = $"No pharmacies within {DiscountCardViewController.DIAMETER_KM} km";
        }
    }

    /// <summary>
    /// The list's data source until a search has answered: no rows.
    /// </summary>
    public class SearchResultDataSource : UITableViewDataSource
    {
        public override nint RowsInSection(UITableView tableView, nint section)
        {
            return 0;
        }

        public override UITableViewCell GetCell(UITableView tableView, NSIndexPath indexPath)
        {
            return null;
        }
    }
}
