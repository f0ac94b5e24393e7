// Stand-in of Silverlight for Windows Phone: decoding and encoding hand on to SkiaSharp.
using System.IO;
using System.Runtime.InteropServices;
using SkiaSharp;

namespace System.Windows.Media.Imaging
{
    public partial class BitmapSource
    {
        /// <summary>
        /// Decodes a JPEG or PNG into premultiplied ARGB ints.
        /// </summary>
        private void Decode(Stream stream)
        {
            using (SKImage decoded = SKImage.FromEncodedData(stream))
            {
                if (decoded == null)
                {
                    throw new Exception("The image cannot be decoded.");
                }

                // Bgra8888 on a little-endian machine reads back as ARGB ints.
                SKImageInfo info = new SKImageInfo(decoded.Width, decoded.Height, SKColorType.Bgra8888, SKAlphaType.Premul);
                int[] pixels = new int[decoded.Width * decoded.Height];
                GCHandle handle = GCHandle.Alloc(pixels, GCHandleType.Pinned);

                try
                {
                    decoded.ReadPixels(info, handle.AddrOfPinnedObject(), info.RowBytes, 0, 0);
                }
                finally
                {
                    handle.Free();
                }

                SetPixels(decoded.Width, decoded.Height, pixels);
            }
        }

        /// <summary>
        /// A copy of the pixels as a SkiaSharp image.
        /// </summary>
        internal SKImage ToSKImage()
        {
            SKImageInfo info = new SKImageInfo(PixelWidth, PixelHeight, SKColorType.Bgra8888, SKAlphaType.Premul);
            GCHandle handle = GCHandle.Alloc(PixelBuffer, GCHandleType.Pinned);

            try
            {
                return SKImage.FromPixelCopy(info, handle.AddrOfPinnedObject(), info.RowBytes);
            }
            finally
            {
                handle.Free();
            }
        }
    }

    public static class Extensions
    {
        /// <summary>
        /// Writes the bitmap as a JPEG of the target size (scaled when that differs); the
        /// orientation is not used.
        /// </summary>
        public static void SaveJpeg(this WriteableBitmap bitmap, Stream targetStream, int targetWidth, int targetHeight, int orientation, int quality)
        {
            WriteableBitmap target = bitmap;

            if (targetWidth != bitmap.PixelWidth || targetHeight != bitmap.PixelHeight)
            {
                target = new WriteableBitmap(targetWidth, targetHeight);
                target.Render(new Controls.Image { Source = bitmap }, new ScaleTransform { ScaleX = (double)targetWidth / bitmap.PixelWidth, ScaleY = (double)targetHeight / bitmap.PixelHeight });
            }

            using (SKImage image = target.ToSKImage())
            using (SKData data = image.Encode(SKEncodedImageFormat.Jpeg, quality))
            {
                data.SaveTo(targetStream);
            }
        }
    }
}
