using System.Linq;
using System.Windows;
using System.Windows.Media.Imaging;
using WP7.Cydemex.Imaging.Effects;
using Xunit;

namespace WP7.Cydemex.Tests
{
    public class PinchAndBloatTests
    {
        /// <summary>
        /// A black 64x64 image with a white disc of radius 6 about (20, 24), off the middle.
        /// </summary>
        private static WriteableBitmap Disc()
        {
            WriteableBitmap bitmap = SlipsTests.Filled(64, 64, 0);

            for (int y = 0; y < 64; ++y)
            {
                for (int x = 0; x < 64; ++x)
                {
                    if ((x - 20) * (x - 20) + (y - 24) * (y - 24) <= 36)
                    {
                        bitmap.Pixels[y * 64 + x] = -1;
                    }
                }
            }

            return bitmap;
        }

        private static int[] Apply(double strength)
        {
            var effect = new PinchAndBloat(Disc()) { Center = new Point(20 / 64d - 0.5, 24 / 64d - 0.5), Strength = strength };
            return effect.Apply().Pixels;
        }

        [Fact]
        public void PinchShrinksAndBloatGrowsTheDiscAboutTheCentre()
        {
            int before = Disc().Pixels.Count(p => p == -1);
            int[] pinched = Apply(100);
            int[] bloated = Apply(-100);

            Assert.InRange(pinched.Count(p => p == -1), 1, before - 1);
            Assert.True(bloated.Count(p => p == -1) > before);
            // The disc stays about its own centre: a pinch keeps the middle and loses the rim, a
            // bloat reaches past the rim.
            Assert.Equal(-1, pinched[24 * 64 + 20]);
            Assert.NotEqual(-1, pinched[24 * 64 + 26]);
            Assert.Equal(-1, bloated[24 * 64 + 28]);
        }

        [Fact]
        public void StrengthZeroLeavesTheImageAsItIs()
        {
            Assert.Equal(Disc().Pixels, Apply(0));
        }
    }
}
