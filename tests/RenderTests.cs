/*
 * Checks the bitmap operations against small hand-made bitmaps whose every pixel is known:
 * halving, rotating, flipping, a JPEG round trip and drawing text. Marked builds the input with
 * one red corner pixel, and BlackWith builds the expected array. Each test then compares whole
 * Pixels arrays in row-major order, where index = y * width + x.
 */
using System.IO;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using WP7.Cydemex.Imaging;
using Xunit;

namespace WP7.Cydemex.Tests
{
    public class RenderTests
    {
        /// <summary>
        /// Opaque ARGB colours written as signed ints, the form the Pixels array holds; unchecked
        /// lets a value with its top bit set become negative.
        /// </summary>
        private const int Black = unchecked((int)0xFF000000);
        private const int Red = unchecked((int)0xFFFF0000);
        private const int Blue = unchecked((int)0xFF0000FF);

        /// <summary>
        /// An opaque black bitmap with its top-left pixel red.
        /// </summary>
        private static WriteableBitmap Marked(int width, int height)
        {
            WriteableBitmap bitmap = SlipsTests.Filled(width, height, 0);
            bitmap.Pixels[0] = Red;
            return bitmap;
        }

        /// <summary>
        /// The expected result: every pixel black apart from the one at redIndex.
        /// </summary>
        private static int[] BlackWith(int length, int redIndex)
        {
            int[] pixels = Enumerable.Repeat(Black, length).ToArray();
            pixels[redIndex] = Red;
            return pixels;
        }

        [Fact]
        public void AdjustBitmapSizeHalvesTheImage()
        {
            WriteableBitmap bitmap = new WriteableBitmap(4, 2);

            for (int i = 0; i < 8; ++i)
            {
                // Each row reads red, red, blue, blue, so halving both sides leaves a single row
                // of one red and one blue pixel.
                bitmap.Pixels[i] = i % 4 < 2 ? Red : Blue;
            }

            WriteableBitmap result = BitmapOps.AdjustBitmapSize(bitmap, 2, 2, true);

            Assert.Equal(2, result.PixelWidth);
            Assert.Equal(1, result.PixelHeight);
            Assert.Equal(new[] { Red, Blue }, result.Pixels);
        }

        [Fact]
        public void RotateBitmap90CWMovesTheTopLeftPixelToTheTopRight()
        {
            WriteableBitmap result = BitmapOps.RotateBitmap90CW(Marked(4, 2));

            Assert.Equal(2, result.PixelWidth);
            Assert.Equal(4, result.PixelHeight);
            // A 4x2 image turned clockwise is 2 wide and 4 high, and its top-left corner lands at
            // the top-right, which in a 2-wide row is index 1.
            Assert.Equal(BlackWith(8, 1), result.Pixels);
        }

        [Fact]
        public void FlipHorizontalMirrorsWithinTheSameBounds()
        {
            WriteableBitmap result = BitmapOps.Flip(Marked(4, 2), true, false);

            // Flipping horizontally sends column 0 of row 0 to column 3, which is index 3, and the
            // size stays 4x2.
            Assert.Equal(BlackWith(8, 3), result.Pixels);
        }

        [Fact]
        public void SaveJpegReadsBackWithTheSameSizeAndCloseColours()
        {
            WriteableBitmap bitmap = new WriteableBitmap(16, 8);

            for (int i = 0; i < bitmap.Pixels.Length; ++i)
            {
                bitmap.Pixels[i] = i % 16 < 8 ? unchecked((int)0xFFC83228) : unchecked((int)0xFF2832C8);
            }

            BitmapImage decoded = new BitmapImage();

            using (MemoryStream stream = new MemoryStream())
            {
                // The width and height passed match the bitmap and 90 is the quality; the stream
                // is rewound before decoding because writing leaves it at its end.
                bitmap.SaveJpeg(stream, 16, 8, 0, 90);
                stream.Seek(0, SeekOrigin.Begin);
                decoded.SetSource(stream);
            }

            int[] pixels = new WriteableBitmap(decoded).Pixels;
            Assert.Equal(16, decoded.PixelWidth);
            Assert.Equal(8, decoded.PixelHeight);

            // One pixel from the left half and one from the right half of row 4, each away from
            // the colour border where the lossy encoding blurs most.
            foreach (int i in new[] { 4 * 16 + 2, 4 * 16 + 13 })
            {
                for (int shift = 0; shift < 32; shift += 8)
                {
                    // Each of the four bytes of the pixel, from the lowest shift up, may differ by
                    // at most 12 after the lossy encoding.
                    Assert.InRange(((pixels[i] >> shift) & 0xFF) - ((bitmap.Pixels[i] >> shift) & 0xFF), -12, 12);
                }
            }
        }

        [Fact]
        public void RenderedTextChangesPixelsInsideItsMeasuredBoxOnly()
        {
            WriteableBitmap bitmap = Marked(120, 60);
            // The red marker is cleared so the whole bitmap starts black, and any pixel that isn't
            // black came from the text.
            bitmap.Pixels[0] = Black;
            TextBlock text = new TextBlock { Text = "Hello", FontSize = 20, Foreground = new SolidColorBrush(Colors.White) };

            bitmap.Render(text, new TranslateTransform { X = 10, Y = 10 });

            int changed = 0;

            for (int y = 0; y < 60; ++y)
            {
                for (int x = 0; x < 120; ++x)
                {
                    // The allowed box is the text's actual size, moved by the same 10, 10
                    // translation that was given to Render.
                    bool inside = x >= 10 && x < 10 + text.ActualWidth && y >= 10 && y < 10 + text.ActualHeight;

                    if (bitmap.Pixels[y * 120 + x] != Black)
                    {
                        Assert.True(inside, "changed outside the text box at " + x + "," + y);
                        ++changed;
                    }
                }
            }

            // More than 20 changed pixels shows that text was drawn, and not only that nothing
            // spilled outside the box.
            Assert.True(changed > 20);
        }
    }
}
