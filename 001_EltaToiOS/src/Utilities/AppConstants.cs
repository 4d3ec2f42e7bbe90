using System;
using System.Collections.Generic;
using UIKit;

namespace EltaTo.Utilities
{
    /// <summary>
    /// The app's font names and web address.
    /// </summary>
    public static class AppConstants
    {
        public const string FontHeavy = "Lato-Heavy";
        public const string FontMedium = "Lato-Medium";
        public const string FontLight = "Lato-Light";

        /// <summary>
        /// The site that the web screens show, from the base-URL setting.
        /// </summary>
        public static string WebUrl => Api.Configuration.Current[Key.BaseUrl];
    }

    /// <summary>
    /// Loads the app's custom fonts, falling back to the system font.
    /// </summary>
    public class WebViewManager
    {
        public const string FontRegularItalic = "Lato-Italic";
        public const string FontMedium = AppConstants.FontMedium;
        public const string FontSemiBold = "Lato-Semibold";
        public const string FontLight = AppConstants.FontLight;
        public const string FontBold = "Lato-Bold";

        public static WebViewManager Instance { get; } = new WebViewManager();

        public UIFont GetCustomFont(string fontName, nfloat size)
        {
            return UIFont.FromName(fontName, size) ?? UIFont.SystemFontOfSize(size);
        }

        public UIFont GetBoldCustomFont(nfloat size)
        {
            return GetCustomFont(FontBold, size);
        }
    }

    /// <summary>
    /// Small helpers that the views chain onto their values.
    /// </summary>
    public static class ViewExtensions
    {
        /// <summary>
        /// Runs the block with the value, as Kotlin's let does.
        /// </summary>
        public static void Let<T>(this T self, Action<T> block)
        {
            block(self);
        }

        public static T WhenBackground<T>(this T view, UIColor colour) where T : UIView
        {
            view.BackgroundColor = colour;
            return view;
        }

        public static T WhenSurface<T>(this T view, nfloat radius) where T : UIView
        {
            view.Layer.CornerRadius = radius;
            return view;
        }

        public static void ForEach<T>(this IEnumerable<T> items, Action<T> action)
        {
            foreach (var item in items)
            {
                action(item);
            }
        }
    }
}
