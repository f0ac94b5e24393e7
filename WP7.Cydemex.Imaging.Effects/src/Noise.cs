/*
 * Adds random noise to an image in one of three styles chosen by Mode. Execute dispatches to one
 * helper, which walks the pixels row by row, changes them in place and forces alpha to opaque.
 * Each helper creates its own Random from Seed, so the same Seed, Amount, Mode and image give the
 * same result. In the monochromatic and coloured modes, Amount 0..100 sets a maximum offset of
 * 0..255. In salt-and-pepper mode it sets the share of pixels that are hit.
 */
using System;
using System.Windows.Media.Imaging;
using WP7.Cydemex.PropertyModel;
namespace WP7.Cydemex.Imaging.Effects
{
    [EffectCategory(EffectCategory.Stylized, true, color: true)]
    public class Noise : BaseEffect
    {
        public static DoublePropertyConfiguration AmountConfiguration
        {
            get { return new DoublePropertyConfiguration(10.0, 0.0, 100.0); }
        }
        private double _amountProperty = AmountConfiguration.DefaultValue;
        public static EnumPropertyConfiguration<NoiseMode> ModeConfiguration
        {
            get { return new EnumPropertyConfiguration<NoiseMode>(NoiseMode.Monochromatic); }
        }
        private NoiseMode _modeProperty = ModeConfiguration.DefaultValue;
        public static Int32PropertyConfiguration SeedConfiguration
        {
            get { return new Int32PropertyConfiguration(0); }
        }
        private int _seedProperty = SeedConfiguration.DefaultValue;

        /// <summary>
        /// Monochromatic adds one offset to all channels. Colored draws a separate offset for each
        /// channel. SaltAndPepper sets the pixels it hits to pure white or pure black.
        /// </summary>
        public enum NoiseMode
        {
            Monochromatic,
            Colored,
            SaltAndPepper,
        }

        public Noise() { }
        public Noise(WriteableBitmap bitmap)
            : base(bitmap) { }
        internal Noise(BaseEffect master, WriteableBitmap bitmap, int progressBegin, int progressEnd)
            : base(master, bitmap, progressBegin, progressEnd) { }

        public double Amount
        {
            get { return _amountProperty; }
            set { _amountProperty = AmountConfiguration.FixValue(value); }
        }
        public NoiseMode Mode
        {
            get { return _modeProperty; }
            set { _modeProperty = ModeConfiguration.FixValue(value); }
        }
        public int Seed
        {
            get { return _seedProperty; }
            set { _seedProperty = SeedConfiguration.FixValue(value); }
        }

        /// <summary>
        /// Nothing is precomputed here; Execute reads the properties directly.
        /// </summary>
        protected override void Initialize() { }
        protected override void Execute()
        {
            WriteableBitmap source = this.Source;
            int[] sourcePixels = source.Pixels;
            int width = source.PixelWidth, height = source.PixelHeight;

            // A Mode outside the three named values matches no case, and the image is left
            // unchanged.
            switch (this.Mode)
            {
                case NoiseMode.Monochromatic:
                    this.AddMonochromaticNoise(sourcePixels, width, height, this.Amount);
                    break;
                case NoiseMode.Colored:
                    this.AddColoredNoise(sourcePixels, width, height, this.Amount);
                    break;
                case NoiseMode.SaltAndPepper:
                    this.AddSaltAndPepperNoise(sourcePixels, width, height, this.Amount);
                    break;
            }
        }
        private void AddMonochromaticNoise(int[] dst, int width, int height, double amount)
        {
            var rand = new Random(this.Seed);
            int progress = 0;
            int pos = 0;
            int argb;
            byte srcr, srcg, srcb;
            int value;
            // Amount 20 gives exactly 51, and offsets are then drawn from -51..50 because
            // Random.Next excludes its upper bound. Amount 0 gives Next(0, 0), which returns 0, so
            // the image is unchanged.
            int amountRound = MathHelper.Round(255.0 * amount / 100);
            for (int y = 0; y < height && !this.Cancelled; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    argb = dst[pos];
                    srcr = (byte)(argb >> 16);
                    srcg = (byte)(argb >> 8);
                    srcb = (byte)argb;
                    // The same offset goes to R, G and B, so brightness changes but hue mostly
                    // does not. Each channel is clamped separately, so near 0 or 255 the channels
                    // can move by different amounts.
                    value = rand.Next(-amountRound, amountRound);
                    srcr = MathHelper.ClampToByte(srcr + value);
                    srcg = MathHelper.ClampToByte(srcg + value);
                    srcb = MathHelper.ClampToByte(srcb + value);
                    dst[pos] = unchecked((int)0xff000000) | (srcr << 16) | (srcg << 8) | srcb;
                    pos++;
                }
                progress = (int)((y + 1) * 100.0 / height);
                if (progress % 5 == 0)
                {
                    this.UpdateProgress(progress);
                }
            }
        }
        private void AddColoredNoise(int[] dst, int width, int height, double amount)
        {
            var rand = new Random(this.Seed);
            int progress = 0;
            int pos = 0;
            int argb;
            byte srcr, srcg, srcb;
            // The offset range is the same as in the monochromatic mode; only the number of draws
            // per pixel differs.
            int amountRound = MathHelper.Round(255.0 * amount / 100);
            for (int y = 0; y < height && !this.Cancelled; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    argb = dst[pos];
                    srcr = (byte)(argb >> 16);
                    srcg = (byte)(argb >> 8);
                    srcb = (byte)argb;
                    // Three draws per pixel give each channel its own offset, which produces
                    // coloured speckles. Because this mode consumes three values per pixel instead
                    // of one, the same Seed leads to a different random sequence than in the other
                    // modes.
                    srcr = MathHelper.ClampToByte(srcr + rand.Next(-amountRound, amountRound));
                    srcg = MathHelper.ClampToByte(srcg + rand.Next(-amountRound, amountRound));
                    srcb = MathHelper.ClampToByte(srcb + rand.Next(-amountRound, amountRound));
                    dst[pos] = unchecked((int)0xff000000) | (srcr << 16) | (srcg << 8) | srcb;
                    pos++;
                }
                progress = (int)((y + 1) * 100.0 / height);
                if (progress % 5 == 0)
                {
                    this.UpdateProgress(progress);
                }
            }
        }
        private void AddSaltAndPepperNoise(int[] dst, int width, int height, double amount)
        {
            var rand = new Random(this.Seed);
            int progress = 0;
            int pos = 0;
            int argb;
            byte srcr, srcg, srcb;
            int value;
            int amountRound = MathHelper.Round(255.0 * amount / 100);
            for (int y = 0; y < height && !this.Cancelled; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    argb = dst[pos];
                    srcr = (byte)(argb >> 16);
                    srcg = (byte)(argb >> 8);
                    srcb = (byte)argb;
                    // The value is drawn from -255..254, and a pixel is hit when |value| ≤
                    // amountRound. With Amount 20 (51), 103 of the 510 possible values hit, which
                    // is about 20% of the pixels.
                    value = rand.Next(-255, 255);
                    if (Math.Abs(value) <= amountRound)
                    {
                        // Non-negative draws turn a hit pixel white and negative draws turn it
                        // black. Of the 103 hit values, 52 give white and 51 give black. Pixels
                        // that are not hit keep their colour.
                        if (value >= 0)
                        {
                            srcr = 255;
                            srcg = 255;
                            srcb = 255;
                        }
                        else
                        {
                            srcr = 0;
                            srcg = 0;
                            srcb = 0;
                        }
                    }
                    dst[pos] = unchecked((int)0xff000000) | (srcr << 16) | (srcg << 8) | srcb;
                    pos++;
                }
                // Progress is reported only on multiples of 5, as in the other two helpers.
                progress = (int)((y + 1) * 100.0 / height);
                if (progress % 5 == 0)
                {
                    this.UpdateProgress(progress);
                }
            }
        }
    }
}
