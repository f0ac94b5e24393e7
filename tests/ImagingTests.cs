/*
 * Checks cropping, ASCII conversion and pixel ordering on bitmaps whose pixels hold their own
 * index, so each result names the source positions it came from.
 */
using System.Windows.Media;
using System.Windows.Media.Imaging;
using WP7.Cydemex.Imaging;
using Xunit;

namespace WP7.Cydemex.Tests
{
    public class ImagingTests
    {
        /// <summary>
        /// A bitmap whose every pixel holds its own index, so moved pixels can be told apart.
        /// </summary>
        internal static WriteableBitmap Indexed(int width, int height)
        {
            WriteableBitmap bitmap = new WriteableBitmap(width, height);

            for (int i = 0; i < bitmap.Pixels.Length; ++i)
            {
                bitmap.Pixels[i] = i;
            }

            return bitmap;
        }

        [Fact]
        public void CropCopiesTheRegionRowByRow()
        {
            WriteableBitmap result = BitmapOps.Crop(Indexed(4, 3), 1, 1, 2, 2);

            // Indices run row by row in a 4 by 3 image, so the 2 by 2 region at (1, 1) covers 5
            // and 6 from row one and 9 and 10 from row two.
            Assert.Equal(new[] { 5, 6, 9, 10 }, result.Pixels);
        }

        [Fact]
        public void CropToAspectRatioCentresTheLargestRegion()
        {
            WriteableBitmap result = BitmapOps.CropToAspectRatio(Indexed(4, 2), AspectsRatios.OneOne);

            // The largest 1:1 region of a 4 by 2 image is 2 by 2, and centring puts it over
            // columns 1 and 2.
            Assert.Equal(new[] { 1, 2, 5, 6 }, result.Pixels);
        }

        [Fact]
        public void AsciiOfAPictureLowerThanALineIsEmpty()
        {
            Assert.Equal(string.Empty, BitmapOps.ConvertToAscii(Indexed(40, 2), " .:#", new FontFamily("Segoe WP"), 20, 1));
        }

        [Fact]
        public void PixelsOrderByTheirPackedValueAcrossTheSign()
        {
            Pixel opaque = new Pixel(255, 0, 0, 0);

            // Alpha 255 packs to 0xFF000000, which is negative as an int, so it orders below
            // int.MaxValue in both the int and object overloads.
            Assert.True(opaque.CompareTo(0x7FFFFFFF) < 0);
            Assert.True(opaque.CompareTo((object)0x7FFFFFFF) < 0);
        }
    }
}
