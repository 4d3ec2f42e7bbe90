using System.Collections.Generic;
using Foundation;
using WebKit;

namespace EltaTo.iOS.WebControllers
{
    /// <summary>
    /// Shared process pool; web views built with the same pool share cookies and session data.
    /// </summary>
    public class WebProcess : WKProcessPool
    {
        static WebProcess instance;
        readonly Dictionary<NSString, NSObject> values = new Dictionary<NSString, NSObject>();

        WebProcess()
        {
        }

        public static WebProcess Current
        {
            get
            {
                if( instance == null)
                     instance = new WebProcess();
                return instance;
            }
        }


        /// <summary>
        /// Replaces the pool, so web views made later no longer share session data with existing
        /// ones.
        /// </summary>
        public static void Clear()
        {
            instance = new WebProcess();
        }

        /// <summary>
        /// Keeps a value of the pool under a key, e.g. the domains allowed to share it.
        /// </summary>
        public void SetObjectforKeyedSubscript(NSObject value, NSString key)
        {
            values[key] = value;
        }
    }
}
