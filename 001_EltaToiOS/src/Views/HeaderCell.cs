using EltaTo.iOS.Extensions;
using Foundation;
using UIKit;


namespace EltaTo.iOS.Views
{
    /// <summary>
    /// Section header view registered under "HeaderCell" so it can be dequeued by that name.
    /// </summary>
    [Register("HeaderCell")]
    public class HeaderCell : UITableViewHeaderFooterView
    {
        public override void LayoutSubviews()
        {
        }

        /// <summary>
        /// Sets the description text shown in the header.
        /// </summary>
        public void UpdateData(string description)
        {
        }

        protected override void Dispose(bool disposing)
        {
        }
    }
}
