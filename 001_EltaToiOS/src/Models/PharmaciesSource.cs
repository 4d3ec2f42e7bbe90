/*
 * Lists pharmacy search results for a DiscountCardViewController. The owner sets Results and
 * Status, and the table then asks RowsInSection and GetCell. When there are no results, one plain
 * cell shows the status text, or there is no row when no status is set. The phone and direction
 * buttons on each LocationCell call back with the row index. That index is looked up in the same
 * list and sent on to the view controller as a call prompt or a directions request.
 */
using System;
using System.Collections.Generic;

using EltaTo.Models;
using UIKit;
using CoreGraphics;

namespace EltaTo.iOS.Models
{
    public class PharmaciesSource : UITableViewSource
    {
        #region Variables

        DiscountCardViewController _viewController = null;
        List<PharmacySearchResult> _results = null;

        /// <summary>
        /// Read from the controller once at construction, so later changes to its RowHeight do not
        /// reach this table.
        /// </summary>
        readonly float _rowHeight;

        #endregion

        #region Constructor/Destructor

        public PharmaciesSource(DiscountCardViewController viewController)
        {
            _viewController = viewController;
            _rowHeight = viewController.RowHeight;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Only stores the reference. RowsInSection, GetCell and each button callback read the list
        /// again, so it must stay the same between those calls unless the table is reloaded.
        /// </summary>
        public List<PharmacySearchResult> Results
        {
            set
            {
                _results = value;
            }
        }

        #endregion

        #region Callback Methods

        void DirectionButtonCallBack(int index, UIButton buttonItem)
        {
            // The index is the row that GetCell gave the cell. An index outside the list throws
            // instead of giving null, so the null check only covers a null entry.
            PharmacySearchResult item = (PharmacySearchResult)(_results.ToArray().GetValue(index));

            if (item != null)
            {
                _viewController.DirectionButton_Tapped(item.Latitude, item.Longitude, item.Name, index);
            }
        }

        void PhoneButtonCallBack(int index, UIButton buttonItem)
        {
            PharmacySearchResult item = (PharmacySearchResult)(_results.ToArray().GetValue(index));

            if (item != null)
            {
                string phone = item.Phone;

                // Numbers of nine characters or fewer get no prompt. Other numbers lose their
                // parentheses, spaces and dashes, e.g. "(555) 123-4567" becomes "5551234567".
                if (phone.Length > 9)
                {
                    // The toll-free prefix "1 (800)" becomes "1800", followed by the rest of the
                    // number without its spaces and dashes.
                    if (phone.Contains("1 (800)"))
                        phone = phone.Replace("1 (800)", "1800").Replace(" ", string.Empty).Replace("-", string.Empty);
                    else
                        phone = phone.Replace("(", string.Empty).Replace(")", string.Empty).Replace(" ", string.Empty).Replace("-", string.Empty);

                    _viewController.CallPhoneNumber(string.Format("Call {0}?", item.Name), phone);
                }
            }
        }

        #endregion

        #region UITable Methods

        /// <summary>
        /// One row per pharmacy; with none, one row for the status.
        /// </summary>
        public override nint RowsInSection(UITableView tableview, nint section)
        {
            // A null list compares as not greater than zero, so a null list and an empty list both
            // fall back to the status. For example, no results and no status give 0 rows, and an
            // empty list with a status gives 1.
            return _results?.Count > 0 ? _results.Count : (_status == null ? 0 : 1);
        }

        public override nfloat GetHeightForRow(UITableView tableView, Foundation.NSIndexPath indexPath)
        {
            return _rowHeight;
        }

        public override UITableViewCell GetCell(UITableView tableView, Foundation.NSIndexPath indexPath)
        {
            // Uses the same test as RowsInSection, so the single status row is served here; it is
            // built fresh each time, not dequeued.
            if (!(_results?.Count > 0))
            {
                var statusCell = new UITableViewCell(UITableViewCellStyle.Default, "Status");
                statusCell.TextLabel.Text = _status;
                return statusCell;
            }

            // The index-path form of dequeue needs a registered class, so registering first keeps
            // the first dequeue from failing.
            tableView.RegisterClassForCellReuse(typeof(Views.LocationCell), Views.LocationCell.CellId);
            var cell = (Views.LocationCell)tableView.DequeueReusableCell(Views.LocationCell.CellId, indexPath);
            cell.UpdateData(_results[indexPath.Row], indexPath.Row);
            // Removing before adding leaves exactly one handler on a reused cell. Without it, each
            // reuse would add another handler and one tap would fire the callback several times.
            cell.PhoneButtonCallBack -= PhoneButtonCallBack;
            cell.PhoneButtonCallBack += PhoneButtonCallBack;
            cell.DirectionButtonCallBack -= DirectionButtonCallBack;
            cell.DirectionButtonCallBack += DirectionButtonCallBack;
            return cell;
        }

        public override void RowSelected(UITableView tableView, Foundation.NSIndexPath indexPath)
        {
            // A row tap only clears the highlight; every action goes through the cell's buttons.
            tableView.DeselectRow(indexPath, false);
        }

        #endregion

        private string _status;
        public string Status
        {
            set
            {
                _status = value;
            }
        }

        #region Event Handlers

        public void Destroy()
        {
            this._viewController = null;
        }

        #endregion
    }
}
