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

        public List<PharmacySearchResult> Results
        {
            set
            {
                _results = value;
            }
        }

        #endregion

        #region Callback Methods

        /// <summary>
        /// index must be in range of the current results; GetValue throws otherwise.
        /// </summary>
        void DirectionButtonCallBack(int index, UIButton buttonItem)
        {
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

                // Numbers of nine characters or fewer are ignored and nothing is dialed.
                if (phone.Length > 9)
                {
                    // The text "1 (800)" is replaced with a fixed full number, so any digits after
                    // it in the field are added on.
                    if (phone.Contains("1 (800)"))
                        phone = phone.Replace("1 (800)", "18005550100");
                    else
                        phone = phone.Replace("(", string.Empty).Replace(")", string.Empty).Replace(" ", string.Empty).Replace("-", string.Empty);

                    _viewController.CallPhoneNumber(string.Format("Call {0}?", item.Name), phone);
                }
            }
        }

        #endregion

        #region UITable Methods

        public override void RowSelected(UITableView tableView, Foundation.NSIndexPath indexPath)
        {
            // Rows do nothing when tapped; the buttons do the work.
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

        /// <summary>
        /// Drops the controller reference so this source keeps no link to it after teardown.
        /// </summary>
        public void Destroy()
        {
            this._viewController = null;
        }

        #endregion
    }
}
