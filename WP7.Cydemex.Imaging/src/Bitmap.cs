/*
 * Holds an image as a flat row-major Pixel array and converts between it and a WriteableBitmap.
 * CreateFrom copies each source int into a Pixel through Pixel's conversion from int.
 * ConvertToWriteableBitmap writes each Pixel's Argb value back and then invalidates the bitmap.
 */
using System.Windows.Media.Imaging;

namespace WP7.Cydemex.Imaging
{
    public class Bitmap
    {
        // Factory methods
        public static Bitmap CreateFrom(WriteableBitmap bitmap)
        {
            Bitmap result = new Bitmap(bitmap.PixelWidth, bitmap.PixelHeight);
            // Pixel i of the flat array sits at row i / Width and column i % Width, so a 3x2
            // bitmap copies 6 values.
            int totalPixels = result.Width * result.Height;

            Pixel[] resultPixels = result.Pixels;
            int[] bitmapPixels = bitmap.Pixels;

            for (int i = 0; i < totalPixels; ++i)
            {
                resultPixels[i] = bitmapPixels[i];
            }

            return result;
        }

        public static WriteableBitmap ConvertToWriteableBitmap(Bitmap bitmap)
        {
            WriteableBitmap result = new WriteableBitmap(bitmap.Width, bitmap.Height);
            int totalPixels = result.PixelWidth * result.PixelHeight;

            int[] resultPixels = result.Pixels;
            Pixel[] bitmapPixels = bitmap.Pixels;

            for (int i = 0; i < totalPixels; ++i)
            {
                resultPixels[i] = bitmapPixels[i].Argb;
            }

            // Invalidate is needed so the values written into Pixels show up when the bitmap is
            // next drawn.
            result.Invalidate();

            return result;
        }
        
        // Public methods and properties
        public Bitmap() : this(0, 0) { }

        public Bitmap(int width, int height)
        {
            Width = width;
            Height = height;

            // The parameterless constructor passes 0 and 0, which gives an empty Pixels array.
            int totalPixels = width * height;
            Pixels = new Pixel[totalPixels];
        }

        public int Width { get; private set; }

        public int Height { get; private set; }

        public Pixel[] Pixels { get; private set; }

        /// <summary>
        /// The clone gets its own copy of the Pixels array, so changing one leaves the other as is.
        /// </summary>
        public Bitmap Clone()
        {
            // MemberwiseClone copies Width and Height, but its Pixels would point at the same
            // array until the next line replaces it.
            Bitmap result = (Bitmap)this.MemberwiseClone();
            result.Pixels = (Pixel[])Pixels.Clone();
            return result;
        }
    }
}
