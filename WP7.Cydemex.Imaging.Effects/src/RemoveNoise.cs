/*
 * Reduces noise by pulling each channel toward a rank value taken from the local histograms that
 * LocalHistogramBaseEffect maintains. Execute converts Strength into a per-run factor before the
 * base sliding-window pass starts. The base class then calls the Apply override once per pixel
 * with that pixel's window histograms.
 */
using System.Windows;
using System.Windows.Media.Imaging;
using WP7.Cydemex.Imaging;
using WP7.Cydemex.PropertyModel;
using WP7.Cydemex.Imaging.Effects;

namespace WP7.Cydemex.Imaging.Effects
{
    [EffectCategory(EffectCategory.AdjustPhoto)]
    public class RemoveNoise : LocalHistogramBaseEffect
    {
        private double _strength;

        #region Configurations
        /// <summary>
        /// This hides the base configuration only for the default assigned in the constructors. The
        /// inherited Amount setter still passes values through the base class's
        /// AmountConfiguration.
        /// </summary>
        public static new Int32PropertyConfiguration AmountConfiguration
        {
            get { return new Int32PropertyConfiguration(5, 1, 10); }
        }
        
        public static DoublePropertyConfiguration StrengthConfiguration
        {
            get { return new DoublePropertyConfiguration(20, 0, 40); }
        }
        #endregion
        
        #region Properties
        private double _strengthProperty = StrengthConfiguration.DefaultValue;
        public double Strength
        {
            get { return _strengthProperty; }
            set { _strengthProperty = StrengthConfiguration.FixValue(value); }
        }
        #endregion
        
        public RemoveNoise()
            : base()
        {
            Amount = AmountConfiguration.DefaultValue;
        }

        public RemoveNoise(WriteableBitmap bitmap)
            : base(bitmap)
        {
            Amount = AmountConfiguration.DefaultValue;
        }

        internal RemoveNoise(BaseEffect master, WriteableBitmap bitmap, int progressBegin, int progressEnd)
            : base(master, bitmap, progressBegin, progressEnd)
        {
            Amount = AmountConfiguration.DefaultValue;
        }

        protected override void Execute()
        {
            // This has to be set before base.Execute, which calls Apply for every pixel. Strength
            // 20 gives -0.04.
            _strength = -0.2 * Strength / 100;

            base.Execute();
        }
        
        public override int Apply(byte r, byte g, byte b, int area, int[] hr, int[] hg, int[] hb)
        {
            // Intensity is the luma of the pixel on a 0 to 1 scale.
            double intensity = (0.114 * b + 0.587 * g + 0.299 * r) / 0xff;
            // Brighter pixels get a weight nearer zero. At Strength 20, black gives -0.04 and
            // white gives -0.01.
            double blurStrength = _strength * (1 - 0.75 * intensity);

            byte avgr, avgg, avgb;
            int i, rr = 0, rg = 0, rb = 0;
            // rr counts the window pixels with a lower red value. The same holds for rg and rb.
            for (i = 0; i < r; i++)
            {
                rr += hr[i];
            }
            for (i = 0; i < g; i++)
            {
                rg += hg[i];
            }
            for (i = 0; i < b; i++)
            {
                rb += hb[i];
            }

            // The count of lower values becomes a rank from 0 to 255, so area 21 with 7 lower
            // pixels gives 85. The pixel itself is in the window, so area is at least 1 and each
            // count stays below area.
            avgr = (byte)(rr * 0xff / area);
            avgg = (byte)(rg * 0xff / area);
            avgb = (byte)(rb * 0xff / area);

            //result blur & orig
            b = MathHelper.ClampToByte(MathHelper.Lerp(b, avgb, blurStrength));
            g = MathHelper.ClampToByte(MathHelper.Lerp(g, avgg, blurStrength));
            r = MathHelper.ClampToByte(MathHelper.Lerp(r, avgr, blurStrength));

            return unchecked((int)0xff000000 | (r << 16) | (g << 8) | (b));
        }
    }
}
