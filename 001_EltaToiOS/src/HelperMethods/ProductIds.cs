namespace EltaTo.HelperMethods
{
    /// <summary>
    /// The plans of the promo-key offer.
    /// </summary>
    public static class ProductIds
    {
        public const string PROMOKEY = "promokey";
        public const string MONTHLY = "monthly";
        public const string MONTHLY_DISCOUNTCARD = "monthly_discountcard";
        public const string ANNUAL_DISCOUNTCARD = "annual_discountcard";

        /// <summary>
        /// Cleared once the user has answered the offer popup.
        /// </summary>
        public static bool IsSubscriptionPlanUpdated { get; set; }
    }
}
