namespace EltaTo.Analytics
{
    /// <summary>
    /// Analytic Event Information
    /// </summary>
    public class AnalyticEvent
    {
        /// <summary>
        /// Category and action are set only through Init or the setters. The parameterless
        /// constructor leaves both null.
        /// </summary>
        private string _category; //required
        private string _action; //required
        private string _label; //optional
        /// <summary>
        /// Nullable, so an event can carry no value at all.
        /// </summary>
        private long? _value; //optional

        /// <summary>
        /// Constructor
        /// </summary>
        public AnalyticEvent()
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="category">Category</param>
        public AnalyticEvent(Category category)
        {
            Init(category, null);
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="category">Category</param>
        /// <param name="label">Event label</param>
        public AnalyticEvent(Category category, string label)
        {
            Init(category, label);
        }

        /// <summary>
        /// Initializer
        /// </summary>
        /// <param name="category">Category</param>
        /// <param name="label">Event label</param>
        public void Init(Category category, string label)
        {
            // The enum name is split on '_'. The first part becomes the category and the second
            // part the action.
            var nameParts = category.ToString().Split('_');

            CategoryName = nameParts[0];

            // Names without '_', such as SignIn or Tile, leave Action unset. Parts after the
            // second are dropped: Upgrade_Purchase_Success gives category "Upgrade" and action
            // "Purchase", the same as Upgrade_Purchase.
            if (nameParts.Length > 1)
                Action = nameParts[1];

            // A null or empty label keeps any label set earlier.
            if (!string.IsNullOrEmpty(label))
                Label = label;
        }

        /// <summary>
        /// Category name
        /// </summary>
        public string CategoryName
        {
            get { return _category; }
            set { _category = value; }
        }

        /// <summary>
        /// Action
        /// </summary>
        public string Action
        {
            get { return _action; }
            set { _action = value; }
        }

        /// <summary>
        /// Label
        /// </summary>
        public string Label
        {
            get { return _label; }
            set { _label = value; }
        }

        /// <summary>
        /// Whether the event is also written to the debug console
        /// </summary>
        public bool ShowInConsole { get; set; }

        /// <summary>
        /// Value - must be non-negative
        /// </summary>
        public long? Value
        {
            get { return _value; }
            set { _value = value; }
        }

        /// <summary>
        /// Event Categories
        /// </summary>
        public enum Category
        {
            /// <summary>
            /// Member names are parsed by Init, so renaming a member changes the reported category
            /// and action. Only the text before the first '_' and between the first and second '_'
            /// is used.
            /// </summary>
            TopBar_Home,
            TopBar_Settings,
            Navigation_Back,
            Navigation_Edit,
            More_Refresh,
            More_Print,
            More_Share,
            Search_Entered,
            Search_Selected,
            Profile_PreferPro,
            Profile_KeepLoggedIn,
            Profile_SecureApp,
            Profile_SecureBackgrounScreen,
            Profile_SearchHistory,
            Profile_ShareStats,
            Profile_ClearHistory,
            SignIn,
            SignOut,
            Tile,
            Load_Offline_Ignore,
            Load_Offline,
            Load_Cache,
            TopBar_Upgrade,
            Upgrade_Purchase,
            Upgrade_Consume,
            Upgrade_Restore,
            /// <summary>
            /// This member reports the same category and action as Upgrade_Purchase.
            /// </summary>
            Upgrade_Purchase_Success,
            Load_Browser,
            Warning_Memory,
            Profile_Notifiable,
            Notifications_Remote,
            Notifications_Local,
            /// <summary>
            /// This member reports action "Notification", and "Settings" is dropped.
            /// </summary>
            Profile_Notification_Settings,
            Rate_App_Enjoy,
            Rate_App_Review,
            Rate_App_Feedback,
            /// <summary>
            /// This member reports category "Search" and action "Pharmacy", not the SearchPharmacy
            /// category.
            /// </summary>
            Search_Pharmacy_Entered,
            Search_Pharmacy_Location
        }

        /// <summary>
        /// Event Category Type
        /// </summary>
        public struct EventCategory
        {
            /// <summary>
            /// Reference to user selection on top toolbar
            /// </summary>
            public static string TopBar
            {
                // These names are separate from the Category enum. Init takes its text from the
                // enum member names, not from these properties.
                get { return "TopBar"; }
            }

            /// <summary>
            /// Reference to user navigation selection - back button
            /// </summary>
            public static string Navigation
            {
                get { return "Navigation"; }
            }

            /// <summary>
            /// Reference to user more menu selection
            /// </summary>
            public static string More
            {
                get { return "More"; }
            }

            /// <summary>
            /// Reference to user search criteria
            /// </summary>
            public static string Search
            {
                get { return "Search"; }
            }

            /// <summary>
            /// Reference to user search criteria
            /// </summary>
            public static string SearchPharmacy
            {
                get { return "SearchPharmacy"; }
            }

            /// <summary>
            /// Category - Healthcare Professional
            /// </summary>
            public static string HealthCareProfessional
            {
                get { return "HealthCareProfessional"; }
            }

            /// <summary>
            /// Category - SignIn
            /// </summary>
            public static string SignIn
            {
                get { return "SignIn"; }
            }

            /// <summary>
            /// Category - SignOut
            /// </summary>
            public static string SignOut
            {
                get { return "SignOut"; }
            }

            /// <summary>
            /// Category - User Profile
            /// </summary>
            public static string Profile
            {
                get { return "Profile"; }
            }

            /// <summary>
            /// Category - Tile
            /// </summary>
            public static string Tile
            {
                get { return "Tile"; }
            }

            /// <summary>
            /// Category - Load
            /// </summary>
            public static string Load
            {
                get { return "Load"; }
            }

            /// <summary>
            /// Category - Upgrade
            /// </summary>
            public static string Upgrade
            {
                get { return "Upgrade"; }
            }

            /// <summary>
            /// Category - Warning
            /// </summary>
            public static string Warning
            {
                get { return "Warning"; }
            }

            /// <summary>
            /// Category - Notification
            /// </summary>
            public static string Notification
            {
                get { return "Notification"; }
            }

            /// <summary>
            /// Category - Rate App
            /// </summary>
            public static string Rate
            {
                get { return "Rate"; }
            }
        }
    }
}
