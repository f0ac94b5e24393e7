/*
 * Pairs a color with an offset; only the constructor passes the offset through MathHelper.Clamp
 * with bounds 0 and 100.
 */
using System.Windows.Media;

namespace WP7.Cydemex.Imaging
{
    public class GradientStop
    {
        public GradientStop(Color color, double offset)
        {
            Color = color;
            Offset = MathHelper.Clamp(offset, 0, 100);
        }

        public Color Color { get; set; }

        public double Offset { get; set; }
    }
}
