using EltaTo.Enums;
using EltaTo.iOS.Helpers;
using EltaTo.iOS.Models;
using EltaTo.Utilities;
using UIKit;

namespace EltaTo.iOS.Extensions
{
    /// <summary>
    /// What a tile shows and opens, read from the core's web application.
    /// </summary>
    public static class WebApplicationExtension
    {
        extension(WebApplication webApplication)
        {
            /// <summary>
            /// Remove Ads and Discount Card are the home screen's own flows; every other tool is a
            /// page of the site.
            /// </summary>
            public ServiceTypes ServiceType =>
                webApplication.Id == (int)Constants.TYPE_OF_WEBAPP.RemoveAds || webApplication.Id == (int)Constants.TYPE_OF_WEBAPP.DiscountCard
                    ? ServiceTypes.Order
                    : ServiceTypes.Web;

            /// <summary>
            /// The tool's page: its stored url, else the page of the site that its name names.
            /// </summary>
            public string URL => webApplication.SubUrl != null ? webApplication.Url : $"{AppConstants.WebUrl}/{webApplication.Name}";

            public string Address => webApplication.URL;

            /// <summary>
            /// The tiles carry no media address of their own, so a media tile opens its URL.
            /// </summary>
            public bool Selected => webApplication.ServiceType == ServiceTypes.Media;

            public string MediaAddress => null;

            public string AddressErrorText => $"{webApplication.CleanLabel} cannot be opened.";

            public Book Book => DataStorageManager.GetBook(webApplication.Id);

            /// <summary>
            /// The tile's icon from the app's bundle, by its icon name.
            /// </summary>
            public UIImage Image => UIImage.FromBundle(webApplication.Icon);
        }
    }
}
