using System;
using System.IO;
using MapKit;
using UIKit;

namespace EltaTo.iOS
{
    /// <summary>
    /// The app's standard controls.
    /// </summary>
    public static class UIUtils
    {
        /// <summary>
        /// Alpha of the faint background logo.
        /// </summary>
        public static nfloat BracketAlpha => 0.2f;

        public static UIButton StandardButton(string title, UIButtonType type)
        {
            var button = new UIButton(type);
            button.SetTitle(title, UIControlState.Normal);
            return button;
        }

        public static UIButton StandardOrangeButton(string title, UIButtonType type)
        {
            var button = StandardButton(title, type);
            button.BackgroundColor = AppColours.GalmerexOrangeColor;
            return button;
        }

        /// <summary>
        /// The app's standard map: the plain map type.
        /// </summary>
        public static void StandardizeMap(this MKMapView map, UIViewController owner)
        {
            map.MapType = MKMapType.Standard;
        }
    }

    /// <summary>
    /// The images that ship inside the app's assembly.
    /// </summary>
    public class CrossImage
    {
        public byte[] Data { get; private set; }

        /// <summary>
        /// The embedded PNG named so; empty when the assembly holds none.
        /// </summary>
        public static CrossImage GetResource(string name)
        {
            using (var stream = typeof(CrossImage).Assembly.GetManifestResourceStream($"EltaTo.iOS.Resources.{name}.png"))
            using (var data = new MemoryStream())
            {
                stream?.CopyTo(data);
                return new CrossImage { Data = data.ToArray() };
            }
        }
    }

    /// <summary>
    /// The home screen's orientation lock.
    /// </summary>
    public class RootHomeViewController
    {
        public static RootHomeViewController Instance { get; } = new RootHomeViewController();

        public UIInterfaceOrientationMask Orientation { get; set; } = UIInterfaceOrientationMask.All;
    }
}
