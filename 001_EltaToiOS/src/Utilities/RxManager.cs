namespace EltaTo.Utilities
{
    /// <summary>
    /// The numbers of the user's discount card, from the user's details.
    /// </summary>
    public class RxManager
    {
        public static RxManager Instance { get; } = new RxManager();

        /// <summary>
        /// The card in the signed-in user's details, or null when they hold none.
        /// </summary>
        public CardInformation GetCardInformation()
        {
            var detail = Settings.Current.UserDetail;
            if (detail?["BIN"] == null)
                return null;

            return new CardInformation { Bin = (string)detail["BIN"], RxPcn = (string)detail["PCN"], RxGroup = (string)detail["GRP"], Id = (string)detail["ID"] };
        }
    }

    public class CardInformation
    {
        public string Bin { get; set; }
        public string RxPcn { get; set; }
        public string RxGroup { get; set; }
        public string Id { get; set; }
    }
}
