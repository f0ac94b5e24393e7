/*
 * Regression tests that build small bitmaps with known pixels, run one effect or bitmap operation
 * on them, and check chosen pixels or channels of the result. Pixels are packed ARGB ints, read
 * with shifts and masks: bits 16 to 23 are red, bits 8 to 15 green and the low byte blue. The
 * constructor calls Dispatcher.Reset before each test, and the Dispatcher collection keeps these
 * tests from running in parallel with others in that collection. Helpers from ImagingTests and
 * EffectFamiliesTests supply indexed bitmaps, grey checks and a roughness measure.
 */
using System.Linq;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using WP7.Cydemex.Imaging;
using WP7.Cydemex.Imaging.Effects;
using Xunit;

namespace WP7.Cydemex.Tests
{
    [Collection("Dispatcher")]
    public partial class SlipsTests
    {
        public SlipsTests()
        {
            // Cartoon loads its pattern through CrossThreadContext.
            Dispatcher.Reset();
        }

        /// <summary>
        /// Builds an opaque bitmap whose pixels share one grey level; for example, gray 64 gives
        /// 0xFF404040 in every pixel.
        /// </summary>
        internal static WriteableBitmap Filled(int width, int height, int gray)
        {
            WriteableBitmap bitmap = new WriteableBitmap(width, height);
            WriteableBitmapExtension.Fill(bitmap, Color.FromArgb(255, (byte)gray, (byte)gray, (byte)gray));
            return bitmap;
        }

        [Fact]
        public void CropPastTheRightEdgeKeepsTheRowsApart()
        {
            // The 3-wide window starting at x=2 of a 4-wide image has one column past the edge;
            // the expected zeros there keep the second row starting at 6 instead of running on
            // from the first.
            WriteableBitmap result = BitmapOps.Crop(ImagingTests.Indexed(4, 3), 2, 0, 3, 2);

            Assert.Equal(new[] { 2, 3, 0, 6, 7, 0 }, result.Pixels);
        }

        [Fact]
        public void GammaNormalizeBrightensADarkPictureWithAFullRange()
        {
            // Black and white bound the range, so the stretch alone changes nothing.
            WriteableBitmap bitmap = Filled(10, 10, 64);
            // Pixel 0 is opaque black and pixel 2, as -1, is 0xFFFFFFFF, opaque white.
            bitmap.Pixels[0] = unchecked((int)0xFF000000);
            bitmap.Pixels[2] = -1;

            int[] pixels = new GammaNormalize(bitmap).Apply().Pixels;

            Assert.Equal(0, pixels[0] & 0xFF);
            Assert.Equal(255, pixels[2] & 0xFF);
            // Pixel 5 is one of the grey 64 pixels, which the gamma step should lift above
            // mid-grey.
            Assert.True((pixels[5] & 0xFF) > 128);
        }

        [Fact]
        public void MedianByDefaultRemovesALonePixel()
        {
            WriteableBitmap bitmap = Filled(11, 11, 100);
            // In an 11 by 11 image, index 60 is row 5, column 5, the centre; -1 makes it white.
            bitmap.Pixels[60] = -1;

            int[] pixels = new Median(bitmap).Apply().Pixels;

            // Its window holds mostly grey 100, so the median stays well below 128.
            Assert.True((pixels[60] & 0xFF) < 128);
        }

        [Fact]
        public void CartoonWithoutSaturationIsGrey()
        {
            int[] pixels = new Cartoon(EffectFamiliesTests.Made()) { Saturation = -100 }.Apply().Pixels;

            Assert.All(pixels, p => Assert.True(EffectFamiliesTests.IsGrey(p)));
        }

        [Fact]
        public void SaturationMatricesReadEachPixelsOwnChannels()
        {
            // Red weighs the same in green and blue, so a change of red alone moves both alike.
            WriteableBitmap bitmap = new WriteableBitmap(2, 1);
            // Both pixels have green and blue 0x80 and differ only in red, 0x00 against 0xFF.
            bitmap.Pixels[0] = unchecked((int)0xFF008080);
            bitmap.Pixels[1] = unchecked((int)0xFFFF8080);
            int[] velvia = new Velvia(bitmap.Clone()).Apply().Pixels;
            int[] psycho = new Psycho(bitmap).Apply().Pixels;

            foreach (int[] pixels in new[] { velvia, psycho })
            {
                int green = ((pixels[1] >> 8) & 0xFF) - ((pixels[0] >> 8) & 0xFF);
                int blue = (pixels[1] & 0xFF) - (pixels[0] & 0xFF);
                // A tolerance of 1 allows for rounding in each channel.
                Assert.InRange(green - blue, -1, 1);
            }
        }

        [Fact]
        public void RetroLovelyWarmsAGrey()
        {
            // Index 5 of a 4 by 4 image is row 1, column 1, away from the border.
            int pixel = new Retro(Filled(4, 4, 128)).Apply().Pixels[5];

            Assert.True(((pixel >> 16) & 0xFF) > (pixel & 0xFF) + 20);
        }

        [Fact]
        public void CutoutKeepsADarkColourItSampled()
        {
            WriteableBitmap bitmap = new WriteableBitmap(50, 50);
            for (int i = 0; i < bitmap.Pixels.Length; ++i)
            {
                // The first 1250 of 2500 pixels, the top 25 rows, are bright red; the rest are
                // dark red with a little green and blue.
                bitmap.Pixels[i] = i < 1250 ? unchecked((int)0xFFC80000) : unchecked((int)0xFF3C0A0A);
            }

            // Index 2000 is row 40, inside the dark half.
            int pixel = new Cutout(bitmap).Apply().Pixels[2000];

            Assert.True(((pixel >> 16) & 0xFF) > 0);
        }

        [Fact]
        public void CrystallizeTakesTheCornersOwnPoint()
        {
            Assert.Equal(0, new Crystallize(ImagingTests.Indexed(100, 100)).Apply().Pixels[0]);
        }

        [Fact]
        public void ShadowLiftsKeepADimPixelOnBlackAndLiftPureRed()
        {
            // The dim pixel blurs to black; the lower half is pure red.
            WriteableBitmap bitmap = Filled(90, 90, 0);
            // Indices 4050 to 8099 are rows 45 to 89 of the 90 by 90 image.
            for (int i = 4050; i < 8100; ++i)
            {
                bitmap.Pixels[i] = unchecked((int)0xFF780000);
            }
            // Index 1820 is row 20, column 20, in the black upper half, with red 6.
            bitmap.Pixels[1820] = unchecked((int)0xFF060000);

            foreach (BaseEffect effect in new BaseEffect[] { new ShadowHighlight(bitmap.Clone()), new PseudoHdr(bitmap) })
            {
                int[] pixels = effect.Apply().Pixels;
                Assert.True(((pixels[1820] >> 16) & 0xFF) > 0);
                // Index 6345 is row 70, column 45; green above zero shows the pure red was lifted.
                Assert.True(((pixels[6345] >> 8) & 0xFF) > 0);
            }
        }

        [Fact]
        public void SilentMovieShowsYellowLighterThanBlue()
        {
            WriteableBitmap bitmap = Filled(10, 10, 0);
            // Index 44 is row 4, column 4; index 55 is row 5, column 5.
            bitmap.Pixels[44] = unchecked((int)0xFF0000FF);
            bitmap.Pixels[55] = unchecked((int)0xFFFFFF00);

            int[] pixels = new SilentMovie(bitmap) { NoiseIntensity = 0 }.Apply().Pixels;

            Assert.True((pixels[55] & 0xFF) > (pixels[44] & 0xFF));
        }

        [Fact]
        public void RemoveNoiseSmoothsANoisyPicture()
        {
            // A fixed seed gives the same noise on every run; Next(60, 200) yields greys from 60
            // to 199.
            System.Random random = new System.Random(7);
            WriteableBitmap bitmap = new WriteableBitmap(40, 30);
            for (int i = 0; i < bitmap.Pixels.Length; ++i)
            {
                byte gray = (byte)random.Next(60, 200);
                bitmap.Pixels[i] = PixelOps.GetPixelInt(gray, gray, gray);
            }
            int before = EffectFamiliesTests.Roughness(bitmap);

            int after = EffectFamiliesTests.Roughness(new RemoveNoise(bitmap.Clone()).Apply());

            Assert.True(after < before);
        }

        [Fact]
        public void EdgeEffectsLeaveAFlatImageFlatAtAnyAngle()
        {
            // At 180 degrees the neighbours lie left of and above the pixel being written.
            int[] neon = new Neon(Filled(20, 20, 128)) { Angle = 180 }.Apply().Pixels;
            int[] smooth = new SmoothEdges(Filled(20, 20, 128)) { Angle = 180 }.Apply().Pixels;

            // One distinct value means the flat input shows no edge anywhere, borders included.
            Assert.Single(neon.Distinct());
            Assert.Single(smooth.Distinct());
        }
    }
}
