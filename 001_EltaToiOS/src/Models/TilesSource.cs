/*
 * Collection view source showing WebApplication tiles for a RootViewController. The item count and
 * the cells come from the public WebApplications list, and a null list counts as zero items. A tap
 * dispatches on ServiceType: to the root's web view, to a Safari view, to an external URL open, or
 * to the root's order handler. A media tile with no usable address shows the error alert instead.
 */
using EltaTo.Enums;
using EltaTo.Helpers;
using EltaTo.iOS.Extensions;
using EltaTo.iOS.Helpers;
using EltaTo.iOS.Views;
using Foundation;
using SafariServices;
using System.Collections.Generic;
using System.Linq;
using UIKit;

namespace EltaTo.iOS.Models
{
    public class TilesSource : UICollectionViewSource
    {
        private RootViewController _rootView;

        public List<WebApplication> WebApplications;

        public TilesSource(RootViewController rootView)
        {
            _rootView = rootView;
        }

        public override nint GetItemsCount(UICollectionView collectionView, nint section)
        {
            return WebApplications?.Count ?? 0;
        }

        public override UICollectionViewCell GetCell(UICollectionView collectionView, NSIndexPath indexPath)
        {
            // The cast expects a TileCell registered under TileCell.CellId; any other cell class
            // there makes it throw.
            var cell = (TileCell)collectionView.DequeueReusableCell(TileCell.CellId, indexPath);
            // The row maps straight into the list and the section is ignored, so all sections show
            // the same items.
            cell.WebApp = WebApplications.ElementAt(indexPath.Row);
            return cell;
        }

        public override void ItemSelected(UICollectionView collectionView, NSIndexPath indexPath)
        {
            var selectedWebApplication = WebApplications.ElementAt(indexPath.Row);
            // Service types without a case here do nothing when tapped.
            switch (selectedWebApplication.ServiceType)
            {
                case ServiceTypes.Web:
                    _rootView.LoadWebView(selectedWebApplication.URL);
                    break;
                case ServiceTypes.Tutorials:
                    {
                        var url = selectedWebApplication.Address;
                        SFSafariViewController svc = new SFSafariViewController(new NSUrl(url));
                        _rootView.PresentViewController(svc, true, null);
                        break;
                    }
                case ServiceTypes.Media:
                    {
                        NSUrl mediaAddress = null;
                        // A selected tile opens its URL; an unselected one opens MediaAddress when
                        // it is non-empty. NSUrl.FromString gives null for a malformed string, so,
                        // for example, Selected false with an empty MediaAddress reaches the error
                        // alert.
                        if (selectedWebApplication.Selected)
                        {
                            mediaAddress = NSUrl.FromString(selectedWebApplication.URL);
                        }
                        else if (!string.IsNullOrEmpty(selectedWebApplication.MediaAddress))
                        {
                            mediaAddress = NSUrl.FromString(selectedWebApplication.MediaAddress);
                        }

                        if (mediaAddress != null)
                        {
                            UIApplication.SharedApplication.OpenUrl(mediaAddress);
                        }
                        else
                        {
                            // The callback passed to Alert turns off the book's error flag, saves
                            // the book, and reloads the tiles so they redraw with the updated
                            // data.
                            _rootView.Alert(selectedWebApplication.AddressErrorText, "", () =>
                            {
                                selectedWebApplication.Book.ShowAddressErrorMessage = false;
                                DataStorageManager.InsertOrUpdateBook(selectedWebApplication.Book);
                                collectionView.ReloadData();
                            });
                        }
                        break;
                    }
                case ServiceTypes.Order:
                    _rootView._orderClicked(collectionView, indexPath);
                    break;
            }
        }
    }
}
