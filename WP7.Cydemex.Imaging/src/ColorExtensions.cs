using System.Windows.Media;

namespace WP7.Cydemex.Imaging
{
    public static class ColorExtensions
    {
        /// <summary>
        /// Packs the colour as 0xAARRGGBB, the pixel layout of Pixel.Argb.
        /// </summary>
        public static int ToInt32(this Color color)
        {
            return Pixel.FromColor(color).Argb;
        }
    }
}
