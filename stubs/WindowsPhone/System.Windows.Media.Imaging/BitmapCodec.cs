// Stand-in of Silverlight for Windows Phone: decoding hands on to SkiaSharp.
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
    }
}
