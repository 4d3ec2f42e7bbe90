/*
 * Static class holding a single private, static field of UIKit string attributes.
 */
using UIKit;

namespace EltaTo.iOS.Extensions
{
    public static class StringExtension
    {
        private static UIStringAttributes _boldAttributes;
    }
}
