using EltaTo.iOS.Models;

namespace EltaTo.iOS
{
    /// <summary>
    /// The discount card that the user chose with a plan in the upgrade offer.
    /// </summary>
    public partial class UserVariables
    {
        public DiscountCardRow UserSelectDiscountCard { get; set; }

        /// <summary>
        /// The chosen card's title, or empty when the plan goes without one.
        /// </summary>
        public string DiscountCardOrRx { get; set; }
    }
}
