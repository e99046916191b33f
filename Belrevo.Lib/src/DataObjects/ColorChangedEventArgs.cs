using System;

using Belrevo.Lib.Drawing;

namespace Belrevo.Lib.DataObjects
{
    /// <summary>
    /// Provides event information for the ColorChanged event for listeners.
    /// </summary>
    public class ColorChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Neither value is checked or derived from the other; listeners get exactly the RGB and
        /// HSV pair the raiser passed in.
        /// </summary>
        private RGB mRGB;
        private HSV mHSV;

        /// <summary>
        /// Create the ColorChanged event args.
        /// </summary>
        public ColorChangedEventArgs(RGB RGB, HSV HSV)
        {
            mRGB = RGB;
            mHSV = HSV;
        }

        /// <summary>
        /// Gets the RGB value of the event.
        /// </summary>
        public RGB RGB
        {
            get { return mRGB; }
        }

        /// <summary>
        /// Gets the HSV value of the event.
        /// </summary>
        public HSV HSV
        {
            get { return mHSV; }
        }
    }
}
