using System;
using UIKit;

namespace EltaTo.iOS.WebControllers
{
    /// <summary>
    /// Tells the web screen which way the screen is held: landscape when it is wider than tall.
    /// </summary>
    public class OrientationChangeObserver
    {
        private readonly Action<bool> _setOrientation;

        public OrientationChangeObserver(Action<bool> setOrientation)
        {
            _setOrientation = setOrientation;
        }

        public void HandleOrientationChanged()
        {
            var bounds = UIScreen.MainScreen.Bounds;
            _setOrientation(bounds.Width > bounds.Height);
        }
    }
}
