/*
 * Applies shared table view setup: rows size themselves from their content, and content insets are
 * handled according to the iOS version.
 */
using UIKit;

namespace EltaTo.iOS.Helpers
{
    public static class TableViewHelper
    {
        public static void SetupTableView(UITableView tableView)
        {
            tableView.RowHeight = UITableView.AutomaticDimension;
            // Self-sizing rows need an estimate to lay out before their real heights are measured;
            // 50 points is that first guess.
            tableView.EstimatedRowHeight = 50f;
            // On iOS 11 and later, automatic inset adjustment is switched off; earlier versions
            // get a 2-point inset on the left and right instead.
            if (UIDevice.CurrentDevice.CheckSystemVersion(11, 0))
            {
                tableView.ContentInsetAdjustmentBehavior = UIScrollViewContentInsetAdjustmentBehavior.Never;
            }
            else
            {
                tableView.ContentInset = new UIEdgeInsets(0, 2, 0, 2);
            }
        }
    }
}
