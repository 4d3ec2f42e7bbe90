/*
 * Builds the dictionaries sent with analytics: user data keyed by integer dimension and event data
 * keyed by field name. The user data always carries the id and device token, under keys from 1000
 * up. When the Google configuration is present, it adds the logged-in, professional and ad-free
 * values and one entry per API mapping. Each mapping's value is read from the user's detail JSON
 * by path.
 */
using System.Collections.Generic;
using EltaTo.Analytics;

namespace EltaTo.Managers
{
    /// <summary>
    /// Keys of the analytics data that are not configured dimensions; numbered clear of them.
    /// </summary>
    public enum DataAttributeValue
    {
        /// <summary>
        /// Id is 1000, and the rest follow in order: DeviceToken 1001 through isFatal 1004.
        /// </summary>
        Id = 1000,
        DeviceToken,
        executingMethodHandle,
        executingMethodName,
        isFatal
    }

    /// <summary>
    /// The signed-in user is the one that the settings hold.
    /// </summary>
    public class UserManager
    {
        public static UserManager Current { get; } = new UserManager();

        public Settings CurrentUser => Settings.Current;
    }

    public partial class AnalyticsManager
    {
        /// <summary>
        /// The user's id and device token, and the dimensions that the configuration maps.
        /// </summary>
        static Dictionary<int, string> AnalyticsUserDataFromUser(Settings user)
        {
            var data = new Dictionary<int, string>
            {
                { (int)DataAttributeValue.Id, user.UserId?.ToString() ?? string.Empty },
                { (int)DataAttributeValue.DeviceToken, user.NotificationToken ?? string.Empty }
            };

            var google = ConfigurationManager.Current.Config?.Analytics?.Google;
            if (google != null)
            {
                // A dimension of 0 or less is skipped. A configured dimension equal to an earlier
                // key overwrites that key's value, because the indexer replaces it.
                if (google.UserLoggedInDimension > 0)
                    data[google.UserLoggedInDimension] = user.IsLoggedIn.ToString();
                if (google.UserIsProfessionalDimension > 0)
                    data[google.UserIsProfessionalDimension] = user.IsProfessional.ToString();
                if (google.UserHasAdFreeMetric > 0)
                    data[google.UserHasAdFreeMetric] = user.IsAdFree ? "1" : "0";
                foreach (var mapping in google.UserApiMapping ?? new List<Models.ValueMapping>())
                {
                    // ValueMap is a "/a/b" path into UserDetail; a missing path or missing detail
                    // gives an empty string.
                    data[mapping.Dimension] = user.UserDetail?.Get<Newtonsoft.Json.Linq.JToken>(mapping.ValueMap)?.ToString() ?? string.Empty;
                }
            }
            return data;
        }

        static Dictionary<string, string> AnalyticsEventDataFromEvent(AnalyticEvent anEvent)
        {
            // Value becomes null when unset; the other fields pass through as given.
            return new Dictionary<string, string>
            {
                { "Category", anEvent.CategoryName },
                { "Action", anEvent.Action },
                { "Label", anEvent.Label },
                { "Value", anEvent.Value?.ToString() }
            };
        }
    }
}
