// Stand-in of Silverlight for Windows Phone: bitmaps are real pixel buffers (premultiplied ARGB ints).
using System.IO;

namespace System.Windows.Media.Imaging
{
    public enum BitmapCreateOptions
    {
        None = 0,
        DelayCreation = 2,
        IgnoreImageCache = 8,
        BackgroundCreation = 16
    }

    public partial class BitmapSource : ImageSource
    {
        /// <summary>
        /// Row by row, pixel (x, y) at y * PixelWidth + x.
        /// </summary>
        internal int[] PixelBuffer = new int[0];

        public int PixelWidth { get; internal set; }

        public int PixelHeight { get; internal set; }

        public virtual void SetSource(Stream streamSource)
        {
            Decode(streamSource);
        }

        internal void SetPixels(int width, int height, int[] pixels)
        {
            PixelWidth = width;
            PixelHeight = height;
            PixelBuffer = pixels;
        }
    }

    public partial class BitmapImage : BitmapSource
    {
        public BitmapImage()
        {
        }

        public BitmapImage(Uri uriSource)
        {
            // Only stores the URI, loading nothing, unlike Silverlight, which loads the image from
            // it.
            UriSource = uriSource;
        }

        public Uri UriSource { get; set; }

        public BitmapCreateOptions CreateOptions { get; set; }
    }

    public partial class WriteableBitmap : BitmapSource
    {
        public WriteableBitmap(int pixelWidth, int pixelHeight)
        {
            SetPixels(pixelWidth, pixelHeight, new int[pixelWidth * pixelHeight]);
        }

        /// <summary>
        /// Copies the source's pixels.
        /// </summary>
        public WriteableBitmap(BitmapSource source)
        {
            SetPixels(source.PixelWidth, source.PixelHeight, (int[])source.PixelBuffer.Clone());
        }

        public int[] Pixels
        {
            get { return PixelBuffer; }
        }

        /// <summary>
        /// Empty here, unlike Silverlight, where it makes the bitmap redraw on screen.
        /// </summary>
        public void Invalidate()
        {
        }
    }
}
