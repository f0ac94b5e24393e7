namespace WP7.Cydemex.Imaging
{
    /// <summary>
    /// Converts between RGB and HSV. All components are 0..1 except the hue, which is counted in
    /// sextants from 0 to 6 (0 red, 2 green, 4 blue; 6 is red again).
    /// </summary>
    public static class ColorSpaceConverter
    {
        /// <summary>
        /// A grey (no chroma) gets hue 0 and saturation 0.
        /// </summary>
        public static void RgbToHsv(double r, double g, double b, out double h, out double s, out double v)
        {
            double max = Math.Max(r, Math.Max(g, b)),
                   min = Math.Min(r, Math.Min(g, b)),
                   delta = max - min;

            v = max;
            s = max > 0 ? delta / max : 0;

            if (delta <= 0)
            {
                h = 0;
            }
            else if (r == max)
            {
                h = (g - b) / delta;

                if (h < 0)
                {
                    h += 6;
                }
            }
            else if (g == max)
            {
                h = 2 + (b - r) / delta;
            }
            else
            {
                h = 4 + (r - g) / delta;
            }
        }

        /// <summary>
        /// h is taken in 0..6; 6 (and any whole turn) gives the same colour as 0.
        /// </summary>
        public static void HsvToRgb(double h, double s, double v, out double r, out double g, out double b)
        {
            int sextant = (int)Math.Floor(h);
            double f = h - sextant,
                   p = v * (1 - s),
                   q = v * (1 - s * f),
                   t = v * (1 - s * (1 - f));

            switch (((sextant % 6) + 6) % 6)
            {
                case 0:
                    r = v; g = t; b = p;
                    break;
                case 1:
                    r = q; g = v; b = p;
                    break;
                case 2:
                    r = p; g = v; b = t;
                    break;
                case 3:
                    r = p; g = q; b = v;
                    break;
                case 4:
                    r = t; g = p; b = v;
                    break;
                default:
                    r = v; g = p; b = q;
                    break;
            }
        }
    }
}
