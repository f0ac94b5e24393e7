/*
 * Adds film grain. One random offset per pixel is added to all three channels, and the result is
 * blended back toward the original by a weight that fades near black and white. Initialize scales
 * Amount and copies Balance into fields that Execute reads. Execute draws from a Random seeded
 * with Seed, so the same Seed and image give the same grain. Pixels are rewritten in place and
 * made opaque.
 */
using System;
using System.Windows.Media.Imaging;
using WP7.Cydemex.PropertyModel;
namespace WP7.Cydemex.Imaging.Effects
{
    [EffectCategory(EffectCategory.Stylized, true, color: true)]
    public class Grain : BaseEffect
    {
        public static DoublePropertyConfiguration AmountConfiguration
        {
            get { return new DoublePropertyConfiguration(30.0, 0.0, 100.0); }
        }
        private double _amountProperty = AmountConfiguration.DefaultValue;
        public static DoublePropertyConfiguration BalanceConfiguration
        {
            get { return new DoublePropertyConfiguration(0.0, -85.0, 85.0); }
        }
        private double _balanceProperty = BalanceConfiguration.DefaultValue;
        public static Int32PropertyConfiguration SeedConfiguration
        {
            get { return new Int32PropertyConfiguration(0); }
        }
        private int _seedProperty = SeedConfiguration.DefaultValue;

        public Grain() { }
        public Grain(WriteableBitmap bitmap)
            : base(bitmap) { }
        internal Grain(BaseEffect master, WriteableBitmap bitmap, int progressBegin, int progressEnd)
            : base(master, bitmap, progressBegin, progressEnd) { }

        public double Amount
        {
            get { return _amountProperty; }
            set { _amountProperty = AmountConfiguration.FixValue(value); }
        }
        public double Balance
        {
            get { return _balanceProperty; }
            set { _balanceProperty = BalanceConfiguration.FixValue(value); }
        }
        public int Seed
        {
            get { return _seedProperty; }
            set { _seedProperty = SeedConfiguration.FixValue(value); }
        }

        double _amount, _balance;
        protected override void Initialize()
        {
            // Amount 0..100 becomes a blend factor of 0..2. The default of 30 gives 0.6, and
            // Amounts above 50 push channels beyond the raw noisy value.
            _amount = this.Amount * 2.0 / 100.0;
            _balance = this.Balance;
        }
        protected override void Execute()
        {
            WriteableBitmap source = this.Source;
            int[] sourcePixels = source.Pixels;
            int width = source.PixelWidth, height = source.PixelHeight;

            var rand = new Random(this.Seed);
            int progress = 0;

            int pos = 0;
            int argb;
            byte srcr, srcg, srcb;
            byte srcR, srcG, srcB;
            double lum;
            int value;

            // Offsets are drawn from -50..49 because Random.Next excludes its upper bound. This
            // range does not depend on Amount; only the blend factor does.
            int amountRound = 50;

            double balance;
            // Balance moves where full-strength grain begins and ends. At 0 both ramps are 85
            // wide. At 85 the fade-in covers luma 0..170 and the fade-out width is 0, so its
            // branch can never be taken.
            double fadeInWidth = 85.0 + _balance;
            double fadeOutWidth = 85.0 - _balance;
            double blend;

            for (int y = 0; y < height && !this.Cancelled; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    argb = sourcePixels[pos];
                    srcr = (byte)(argb >> 16);
                    srcg = (byte)(argb >> 8);
                    srcb = (byte)argb;
                    srcR = srcr;
                    srcG = srcg;
                    srcB = srcb;

                    // The luma weights sum to 1024, so the shift by 10 keeps the result in 0..255,
                    // and pure white gives exactly 255.
                    lum = ((117 * srcB + 601 * srcG + 306 * srcR) >> 10);

                    // This is a tent-shaped weight. With Balance 0, luma 40 gives 40/85 ≈ 0.47,
                    // luma 128 gives 1, and luma 230 gives (255-230)/85 ≈ 0.29.
                    if (lum < fadeInWidth) balance = lum / fadeInWidth;
                    else if (lum > 255.0 - fadeOutWidth) balance = (255.0 - lum) / fadeOutWidth;
                    else balance = 1.0;

                    blend = _amount * balance;

                    // A single offset is shared by R, G and B, so the grain is grey rather than
                    // coloured.
                    value = rand.Next(-amountRound, amountRound);
                    srcr = MathHelper.ClampToByte(srcr + value);
                    srcg = MathHelper.ClampToByte(srcg + value);
                    srcb = MathHelper.ClampToByte(srcb + value);
                    // This is a linear blend between the original and the noisy channel. With
                    // blend 0.6, an original of 100 and a noisy value of 140 give 124. The noisy
                    // value was clamped first, so near 0 or 255 part of the offset is lost before
                    // blending.
                    srcr = MathHelper.ClampToByte(srcR + (srcr - srcR) * blend);
                    srcg = MathHelper.ClampToByte(srcG + (srcg - srcG) * blend);
                    srcb = MathHelper.ClampToByte(srcB + (srcb - srcB) * blend);

                    sourcePixels[pos] = unchecked((int)0xff000000) | (srcr << 16) | (srcg << 8) | srcb;
                    pos++;
                }
                progress = (int)((y + 1) * 100.0 / height);
                if (progress % 5 == 0)
                {
                    this.UpdateProgress(progress);
                }
            }
        }
    }
}
