/*
 * Holds the app's fixed colours as shared UIColor instances, each made once from 0–255 RGB
 * components when the class is first used.
 */
using UIKit;

namespace EltaTo.iOS
{
    /// <summary>
    /// The app's colours.
    /// </summary>
    public static class AppColours
    {
        public static UIColor LightGrayColor { get; } = UIColor.FromRGB(211, 211, 211);

        public static UIColor GALMEREXPurpleColor { get; } = UIColor.FromRGB(84, 46, 145);

        public static UIColor LightPurpleColor { get; } = UIColor.FromRGB(178, 160, 214);

        public static UIColor GalmerexOrangeColor { get; } = UIColor.FromRGB(243, 146, 0);
    }
}
