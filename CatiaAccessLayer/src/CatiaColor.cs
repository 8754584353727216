/*
 * Holds an RGB color as three doubles from 0 to 1, the form CATIA viewers take. It offers
 * factories for doubles and for bytes, plus shared preset colors whose public fields are visible
 * to every user of them.
 */
using INFITF;

namespace CatiaAccessLayer
{
    public class CatiaColor
    {
        // Variables
        public double _r;
        public double _g;
        public double _b;

        public CatiaColor()
        {
            // A new color starts as white (1, 1, 1) until a factory overwrites it.
            _r = _g = _b = 1.0;
        }

        public static CatiaColor create(double r, double g, double b)
        {
            CatiaColor color = new CatiaColor();
            color._r = r;
            color._g = g;
            color._b = b;

            return color;
        }

        /// <summary>
        /// Converts 0–255 channels to 0–1 by dividing by 255.0, so 51 gives 0.2. Int literals such
        /// as create(255, 0, 0) pick the double overload instead, because int does not convert
        /// implicitly to byte, and that call yields 255.0.
        /// </summary>
        public static CatiaColor create(byte r, byte g, byte b)
        {
            CatiaColor color = new CatiaColor();
            color._r = r / 255.0;
            color._g = g / 255.0;
            color._b = b / 255.0;

            return color;
        }

        // Colors
        public static CatiaColor defaultColor = create(0.2, 0.2, 0.4);
        /// <summary>
        /// The presets are single static instances, so changing a field of one changes it
        /// everywhere. CatiaView resets the background to defaultColor.
        /// </summary>
        public static CatiaColor white = create(1.0, 1.0, 1.0);
        public static CatiaColor black = create(0.0, 0.0, 0.0);
        public static CatiaColor red = create(1.0, 0.0, 0.0);
        public static CatiaColor green = create(0.0, 1.0, 0.0);
        public static CatiaColor blue = create(0.0, 0.0, 1.0);
        public static CatiaColor yellow = create(1.0, 1.0, 0.0);
        public static CatiaColor magenta = create(1.0, 0.0, 1.0);
        public static CatiaColor cyan = create(0.0, 1.0, 1.0);
    }
}
