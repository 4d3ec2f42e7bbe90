namespace EltaTo.iOS.Managers
{
    /// <summary>
    /// The app's subscriptions; each name is the product id that the store is asked for.
    /// </summary>
    public enum ItemType
    {
        subscription_one_year,
        subscription_one_year_2021,
        subscription_five_years_2021
    }

    public static class ItemTypeExtensions
    {
        extension(ItemType)
        {
            /// <summary>
            /// The annual, July 2021 annual and July 2021 five-year subscriptions, in that order.
            /// </summary>
            public static ItemType[] Subscriptions => new[] { ItemType.subscription_one_year, ItemType.subscription_one_year_2021, ItemType.subscription_five_years_2021 };
        }
    }
}
