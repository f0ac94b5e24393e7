using WP7.Cydemex.Imaging;

namespace System.Windows.Media.Imaging
{
    /// <summary>
    /// The project's own bitmap helpers.
    /// </summary>
    public static class WriteableBitmapExtension
    {
        public static void Fill(WriteableBitmap bitmap, Color color)
        {
            Array.Fill(bitmap.Pixels, color.ToInt32());
        }

        /// <summary>
        /// A new bitmap with its own copy of the pixels.
        /// </summary>
        public static WriteableBitmap Clone(this WriteableBitmap bitmap)
        {
            return new WriteableBitmap(bitmap);
        }

        /// <summary>
        /// Width times height in millions, to one decimal.
        /// </summary>
        public static double ComputeTotalMegapixels(this WriteableBitmap bitmap)
        {
            return Math.Round(bitmap.PixelWidth * (double)bitmap.PixelHeight / 1000000.0, 1);
        }
    }
}
