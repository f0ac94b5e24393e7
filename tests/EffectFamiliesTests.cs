/*
 * Runs the image effects over a generated 64x48 gradient and checks them by family. Every public
 * effect class must alter the image, colour maps must give grey or a few levels, and a wider blur
 * must smooth more. Mirroring must be symmetric, frames must change only the edges, and histogram
 * effects must stretch a narrow range. Small helpers build the source bitmaps and measure the
 * results.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using WP7.Cydemex.Imaging.Effects;
using Xunit;

namespace WP7.Cydemex.Tests
{
    /// <summary>
    /// Each family of effects through the real effects. Effects that load bitmaps do so through
    /// CrossThreadContext, so the test thread is made the UI thread.
    /// </summary>
    [Collection("Dispatcher")]
    public class EffectFamiliesTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so the dispatcher is reset before every one.
        /// The "Dispatcher" collection, shared with EffectsTests, keeps those classes from running
        /// at once.
        /// </summary>
        public EffectFamiliesTests()
        {
            Dispatcher.Reset();
        }

        /// <summary>
        /// 64x48, red rising to the right, green downwards, blue along the diagonal.
        /// </summary>
        internal static WriteableBitmap Made()
        {
            WriteableBitmap bitmap = new WriteableBitmap(64, 48);

            for (int y = 0; y < 48; ++y)
            {
                for (int x = 0; x < 64; ++x)
                {
                    // Each channel stays below 256, so none spills into the next. At (63, 47) red
                    // is 252, green 235 and blue (63 + 47) * 2 = 220; alpha is FF throughout.
                    bitmap.Pixels[y * 64 + x] = unchecked((int)0xFF000000) | (x * 4 << 16) | (y * 5 << 8) | (x + y) * 2;
                }
            }

            return bitmap;
        }

        internal static bool IsGrey(int p)
        {
            // Compares blue with green and with red only; alpha is ignored.
            return (p & 0xFF) == ((p >> 8) & 0xFF) && (p & 0xFF) == ((p >> 16) & 0xFF);
        }

        private static IEnumerable<int> Channel(int[] pixels, int shift)
        {
            return pixels.Select(p => (p >> shift) & 0xFF);
        }

        /// <summary>
        /// Sum of the blue differences between horizontal neighbours.
        /// </summary>
        internal static int Roughness(WriteableBitmap bitmap)
        {
            int[] p = bitmap.Pixels;
            // Indexes that are multiples of the width start a row and are skipped, so a row's
            // first pixel is never compared with the last pixel of the row above.
            return Enumerable.Range(1, p.Length - 1).Where(i => i % bitmap.PixelWidth != 0).Sum(i => Math.Abs((p[i] & 0xFF) - (p[i - 1] & 0xFF)));
        }

        /// <summary>
        /// Effects whose default settings change nothing, each with one setting that should.
        /// </summary>
        private static readonly Dictionary<Type, Action<BaseEffect>> NeutralByDefault = new Dictionary<Type, Action<BaseEffect>>
        {
            { typeof(Bcg), e => ((Bcg)e).Brightness = 30 },
            { typeof(ColorBalance), e => ((ColorBalance)e).RedBalance = 50 },
            { typeof(Exposure), e => ((Exposure)e).Value = 5 },
            { typeof(Hsl), e => ((Hsl)e).Hue = 90 },
            { typeof(Levels), e => ((Levels)e).Minimum = 20 },
            { typeof(ManualSaturation), e => ((ManualSaturation)e).AmountR = 50 },
            { typeof(Mirror), e => ((Mirror)e).Horizontal = true },
            { typeof(Multiply), e => ((Multiply)e).Multiplier = 150 },
            { typeof(Saturation), e => ((Saturation)e).Amount = 50 },
        };

        [Fact]
        public void EveryEffectChangesAMadeImage()
        {
            // Takes public, concrete subclasses of BaseEffect from the assemblies of BaseEffect
            // and Sepia. The count check fails the test if the scan finds too few, rather than
            // passing over a near-empty list.
            Type[] effects = typeof(BaseEffect).Assembly.GetTypes().Concat(typeof(Sepia).Assembly.GetTypes())
                .Where(t => t.IsPublic && !t.IsAbstract && t.IsSubclassOf(typeof(BaseEffect))).ToArray();

            Assert.True(effects.Length > 60);
            foreach (Type type in effects)
            {
                // A fresh bitmap and a copy of its pixels for each effect, since an effect can
                // write into its source, as Invert does in EffectsTests.
                WriteableBitmap made = Made();
                int[] before = (int[])made.Pixels.Clone();
                BaseEffect effect = (BaseEffect)Activator.CreateInstance(type);
                effect.Source = made;
                if (NeutralByDefault.ContainsKey(type))
                {
                    NeutralByDefault[type](effect);
                }

                WriteableBitmap result = effect.Apply();

                // InstantCamera hands back a new, framed bitmap.
                Assert.True(result.PixelWidth != 64 || !result.Pixels.SequenceEqual(before), type.Name);
            }
        }

        [Fact]
        public void ColourMapsGreyOrLimitTheLevels()
        {
            int[] grey = new Saturation(Made()) { Amount = -100 }.Apply().Pixels;
            int[] posterized = new Posterize(Made()) { Levels = 3 }.Apply().Pixels;

            Assert.All(grey, p => Assert.True(IsGrey(p)));
            foreach (int shift in new[] { 0, 8, 16 })
            {
                // Assert.Subset passes when every value of the channel is one of 0, 85, 170 and
                // 255, whichever of them occur.
                Assert.Subset(new HashSet<int> { 0, 85, 170, 255 }, new HashSet<int>(Channel(posterized, shift)));
            }
        }

        [Fact]
        public void ALargerBlurRadiusSmoothsMore()
        {
            WriteableBitmap checker = SlipsTests.Filled(64, 48, 0);
            // Every other pixel is made white, shifted by one on odd rows (row i / 64), giving a
            // checkerboard: i = 64 starts row 1 and whitens index 65.
            for (int i = 0; i < checker.Pixels.Length; i += 2)
            {
                checker.Pixels[i + (i / 64) % 2] = -1;
            }

            // On the checkerboard every horizontal neighbour pair differs by 255 in blue, so sharp
            // is 63 * 48 * 255.
            int sharp = Roughness(checker);
            // Each blur gets its own clone, so both start from the same checkerboard.
            int slight = Roughness(new GaussianBlur(checker.Clone()) { Radius = 1 }.Apply());
            int strong = Roughness(new GaussianBlur(checker.Clone()) { Radius = 4 }.Apply());

            Assert.True(slight < sharp && strong < slight);
        }

        [Fact]
        public void MirrorMakesBothHalvesAlike()
        {
            int[] p = new Mirror(Made()) { Horizontal = true, Vertical = true, InvertXAxis = true }.Apply().Pixels;

            for (int y = 0; y < 48; ++y)
            {
                for (int x = 0; x < 64; ++x)
                {
                    Assert.Equal(p[y * 64 + x], p[y * 64 + 63 - x]);
                    Assert.Equal(p[y * 64 + x], p[(47 - y) * 64 + x]);
                }
            }

            // InvertXAxis flips first, so the left half shows the source's right half.
            Assert.Equal(Made().Pixels[63], p[0]);
        }

        [Fact]
        public void FramesPaintTheEdgeAndKeepTheCentre()
        {
            int[] before = Made().Pixels;
            // Thickness 10 % of the 48-pixel side is 5 pixels (columns 0..4 and 59..63).
            int[] bordered = new ColoredBorder(Made()) { Thickness = 10, Color = Colors.Red }.Apply().Pixels;
            int[] vignetted = new Vignette(Made()).Apply().Pixels;

            // (4, 4) and (59, 43) are the innermost border pixels at two corners. (5, 5) and (58,
            // 42) are the first pixels inside, which must keep the source colour.
            Assert.Equal(unchecked((int)0xFFFF0000), bordered[4 * 64 + 4]);
            Assert.Equal(unchecked((int)0xFFFF0000), bordered[43 * 64 + 59]);
            Assert.Equal(before[5 * 64 + 5], bordered[5 * 64 + 5]);
            Assert.Equal(before[42 * 64 + 58], bordered[42 * 64 + 58]);
            // The vignette must leave the centre pixel (32, 24) as it was and darken blue in the
            // bottom-right corner.
            Assert.Equal(before[24 * 64 + 32], vignetted[24 * 64 + 32]);
            Assert.True((vignetted[47 * 64 + 63] & 0xFF) < (before[47 * 64 + 63] & 0xFF));
        }

        [Fact]
        public void HistogramEffectsStretchANarrowRangeToTheFullOne()
        {
            WriteableBitmap narrow = new WriteableBitmap(64, 48);
            for (int i = 0; i < narrow.Pixels.Length; ++i)
            {
                // Multiplying by 0x010101 copies one value into all three channels, giving greys
                // from 100 to 150 as i % 51 runs 0..50.
                narrow.Pixels[i] = unchecked((int)0xFF000000) + 0x010101 * (100 + i % 51);
            }

            foreach (BaseEffect effect in new BaseEffect[] { new Normalize(narrow.Clone()), new AutoContrast(narrow.Clone()) })
            {
                int[] blue = Channel(effect.Apply().Pixels, 0).ToArray();

                Assert.True(blue.Min() < 10 && blue.Max() > 245, effect.Name);
            }
        }
    }
}
