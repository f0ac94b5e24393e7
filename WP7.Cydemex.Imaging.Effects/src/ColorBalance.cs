using System;
using WP7.Cydemex.Imaging;
using WP7.Cydemex.PropertyModel;

namespace WP7.Cydemex.Imaging.Effects
{
    /// <summary>
    /// Adjusts the red, green and blue intensities.
    /// </summary>
    [EffectCategoryAttribute(EffectCategory.ColorEnhancement | EffectCategory.ColorTone, true, true)]
    public class ColorBalance : BaseEffect
    {
        /// <summary>
        /// Red gain look-up table.
        /// </summary>
        private double[] _lutGainR;

        /// <summary>
        /// Green gain look-up table.
        /// </summary>
        private double[] _lutGainG;

        /// <summary>
        /// Blue gain look-up table.
        /// </summary>
        private double[] _lutGainB;

        /// <summary>
        /// Configuration for the <see cref="RedBalance"/> property.
        /// </summary>
        /// <devdoc>
        /// This configuration must be static because it is used before an instance of
        /// the effect class is initialized (in the user interface).
        /// </devdoc>
        public static DoublePropertyConfiguration RedBalanceConfiguration
        {
            // Each balance runs from -100 to 100, and 0 means no change. Initialize divides it by
            // 100.
            get { return new DoublePropertyConfiguration(0, -100, 100); }
        }

        /// <summary>
        /// Configuration for the <see cref="GreenBalance"/> property.
        /// </summary>
        /// <devdoc>
        /// This configuration must be static because it is used before an instance of
        /// the effect class is initialized (in the user interface).
        /// </devdoc>
        public static DoublePropertyConfiguration GreenBalanceConfiguration
        {
            get { return new DoublePropertyConfiguration(0, -100, 100); }
        }

        /// <summary>
        /// Configuration for the <see cref="BlueBalance"/> property.
        /// </summary>
        /// <devdoc>
        /// This configuration must be static because it is used before an instance of
        /// the effect class is initialized (in the user interface).
        /// </devdoc>
        public static DoublePropertyConfiguration BlueBalanceConfiguration
        {
            get { return new DoublePropertyConfiguration(0, -100, 100); }
        }

        /// <summary>
        /// <see cref="PropertyConfiguration{T}.DefaultValue"/> of <see cref="RedBalance"/>.
        /// </summary>
        private double _redBalanceProperty = RedBalanceConfiguration.DefaultValue;

        /// <summary>
        /// <see cref="PropertyConfiguration{T}.DefaultValue"/> of <see cref="GreenBalance"/>.
        /// </summary>
        private double _greenBalanceProperty = GreenBalanceConfiguration.DefaultValue;

        /// <summary>
        /// <see cref="PropertyConfiguration{T}.DefaultValue"/> of <see cref="BlueBalance"/>.
        /// </summary>
        private double _blueBalanceProperty = BlueBalanceConfiguration.DefaultValue;

        /// <summary>
        /// Initializes a new instance of the <see cref="ColorBalance"/> class.
        /// </summary>
        public ColorBalance()
            : base()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ColorBalance"/> class.
        /// </summary>
        /// <param name="bitmap">
        /// The bitmap.
        /// </param>
        public ColorBalance(System.Windows.Media.Imaging.WriteableBitmap bitmap)
            : base(bitmap)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ColorBalance"/> class.
        /// </summary>
        /// <param name="master">
        /// The master effect.
        /// </param>
        /// <param name="bitmap">
        /// The bitmap.
        /// </param>
        /// <param name="progressBegin">
        /// The progress begin.
        /// </param>
        /// <param name="progressEnd">
        /// The progress end.
        /// </param>
        internal ColorBalance(BaseEffect master, System.Windows.Media.Imaging.WriteableBitmap bitmap, int progressBegin, int progressEnd)
            : base(master, bitmap, progressBegin, progressEnd)
        {
        }

        /// <summary>
        /// Red balance.
        /// </summary>
        public double RedBalance
        {
            get { return this._redBalanceProperty; }
            set { this._redBalanceProperty = RedBalanceConfiguration.FixValue(value); }
        }

        /// <summary>
        /// Green balance.
        /// </summary>
        public double GreenBalance
        {
            get { return this._greenBalanceProperty; }
            set { this._greenBalanceProperty = GreenBalanceConfiguration.FixValue(value); }
        }

        /// <summary>
        /// Blue balance.
        /// </summary>
        public double BlueBalance
        {
            get { return this._blueBalanceProperty; }
            set { this._blueBalanceProperty = BlueBalanceConfiguration.FixValue(value); }
        }

        /// <summary>
        /// Initializes the effect.
        /// </summary>
        protected override void Initialize()
        {
            double r = this.RedBalance / 100;
            double g = this.GreenBalance / 100;
            double b = this.BlueBalance / 100;

            /* pre-calculate red lut */
            this._lutGainR = new double[256];
            for (int i = 0; i < 256; i++)
            {
                double cg = 0;
                double n = i / 255d;

                // Each table is indexed by pixel intensity. The weight (1 - n) is 1 at black and 0
                // at white, so dark pixels shift most and white ones not at all. The first three
                // terms raise this channel by its own balance and lower it by the other two,
                // scaled by the absolute balance so the sign is kept and the size grows with the
                // square. The last term adds a linear push for this channel alone.
                cg += MathHelper.Lerp(0, r * 0.25, Math.Abs(r) * (1 - n));
                cg += MathHelper.Lerp(0, -g * 0.25, Math.Abs(g) * (1 - n));
                cg += MathHelper.Lerp(0, -b * 0.25, Math.Abs(b) * (1 - n));
                cg += MathHelper.Lerp(0, r * 0.25, 1 - n);
                // For example, with RedBalance 100, the others 0 and intensity 0, red gets 0.25 +
                // 0.25 = 0.5, which × 255 gives +127.5. The green and blue tables get -63.75
                // there. All balances at 0 give all-zero tables.
                this._lutGainR[i] = cg * 255;
            }

            /* pre-calculate green lut */
            this._lutGainG = new double[256];
            for (int i = 0; i < 256; i++)
            {
                double cg = 0;
                double n = i / 255d;

                cg += MathHelper.Lerp(0, -r * 0.25, Math.Abs(r) * (1 - n));
                cg += MathHelper.Lerp(0, g * 0.25, Math.Abs(g) * (1 - n));
                cg += MathHelper.Lerp(0, -b * 0.25, Math.Abs(b) * (1 - n));
                cg += MathHelper.Lerp(0, g * 0.25, 1 - n);
                this._lutGainG[i] = cg * 255;
            }

            /* pre-calculate blue lut */
            this._lutGainB = new double[256];
            for (int i = 0; i < 256; i++)
            {
                double cg = 0;
                double n = i / 255d;

                cg += MathHelper.Lerp(0, -r * 0.25, Math.Abs(r) * (1 - n));
                cg += MathHelper.Lerp(0, -g * 0.25, Math.Abs(g) * (1 - n));
                cg += MathHelper.Lerp(0, b * 0.25, Math.Abs(b) * (1 - n));
                cg += MathHelper.Lerp(0, b * 0.25, 1 - n);
                this._lutGainB[i] = cg * 255;
            }
        }

        /// <summary>
        /// Executes the effect.
        /// </summary>
        protected override void Execute()
        {
            /* retrieve current bitmap */
            System.Windows.Media.Imaging.WriteableBitmap bitmap = this.Source;
            int[] pixels = bitmap.Pixels;
            int width = bitmap.PixelWidth;
            int height = bitmap.PixelHeight;
            int progress = 0;

            /* modify colors by the given amounts */
            int index = 0;
            int pixel;
            byte r, g, b;
            byte intensity;

            for (int y = 0; y < height && !this.Cancelled; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    /* pre-calculate color components */
                    pixel = pixels[index];
                    r = (byte)(pixel >> 16);
                    g = (byte)(pixel >> 8);
                    b = (byte)pixel;
                    // This is fixed-point luma: the weights sum to 1024, so the result is 0..255.
                    // It is taken from the original values and picks the same table entry for all
                    // three channels.
                    intensity = (byte)((117 * b + 601 * g + 306 * r) >> 10);

                    /* assign new color */
                    r = MathHelper.ClampToByte(r + this._lutGainR[intensity]);
                    // The offsets are fractional and may be negative, so each result is clamped
                    // back to a byte.
                    g = MathHelper.ClampToByte(g + this._lutGainG[intensity]);
                    b = MathHelper.ClampToByte(b + this._lutGainB[intensity]);
                    // Alpha is always written as 255.
                    pixels[index] = unchecked((int)0xFF000000) | (r << 16) | (g << 8) | b;

                    index++;
                }
                // This is the integer percent of rows done, reported only on multiples of 5. The
                // last row gives 100.
                progress = (((y + 1) * 100) / height);
                if (progress % 5 == 0)
                {
                    this.UpdateProgress(progress);
                }
            }
        }
    }
}
