/*
 * Tints an image toward a chosen colour. Each pixel's luminance builds a tint that runs from the
 * filter colour in shadows toward 255 in highlights, and that tint is overlaid onto the original
 * pixel through a precomputed blend table. Initialize stores the table and the colour channels in
 * fields that Execute reads, so Initialize must run first. Pixels are rewritten in place in the
 * source bitmap's array, row by row, and the loop stops between rows once Cancelled is set.
 */
using System.Windows.Media;
using System.Windows.Media.Imaging;
using WP7.Cydemex.Imaging;
using WP7.Cydemex.PropertyModel;

namespace WP7.Cydemex.Imaging.Effects
{
    /// <summary>
    /// Color Filter effect.
    /// </summary>
    [EffectCategory(EffectCategory.Color, true, true)]
    public class ColorFilter : BaseEffect
    {
        #region Parameter Configurations

        public static ColorPropertyConfiguration ColorConfiguration
        {
            get { return new ColorPropertyConfiguration(Color.FromArgb(255, 255, 201, 14)); }
        }

        public static DoublePropertyConfiguration PercentageConfiguration
        {
            get { return new DoublePropertyConfiguration(50, 0, 100); }
        }

        #endregion

        #region Properties

        private Color _colorProperty = ColorConfiguration.DefaultValue;
        public Color Color
        {
            get { return _colorProperty; }
            set { _colorProperty = ColorConfiguration.FixValue(value); }
        }

        private double _percentageProperty = PercentageConfiguration.DefaultValue;
        public double Percentage
        {
            get { return _percentageProperty; }
            set { _percentageProperty = PercentageConfiguration.FixValue(value); }
        }

       #endregion

        #region Initialization

        public ColorFilter()
            : base()
        {
        }

        public ColorFilter(WriteableBitmap bitmap)
            : base(bitmap)
        {
        }

        internal ColorFilter(BaseEffect master, WriteableBitmap bitmap, int progressBegin, int progressEnd)
            : base(master, bitmap, progressBegin, progressEnd)
        {

        }

        /// <summary>
        /// A 256×256 overlay table built from Percentage and indexed [original channel, tint
        /// channel], so each blend is a single lookup.
        /// </summary>
        private byte[,] _blendMode;

        /// <summary>
        /// The filter colour channels are read once in Initialize, so Execute never touches the
        /// Color property per pixel.
        /// </summary>
        private double _colorR;

        private double _colorG;

        private double _colorB;

        protected override void Initialize()
        {
            // Percentage (0–100) is scaled to 0–1 before the table is built; the default 50 passes
            // 0.5.
            _blendMode = BlendHelper.CreateOverlayBlendMode(Percentage / 100.0);
            _colorR = Color.R;
            _colorG = Color.G;
            _colorB = Color.B;
        }

        protected override void Execute()
        {
            WriteableBitmap source = Source;
            int[] sourcePixels = source.Pixels;
            int sourceWidth = source.PixelWidth;
            int sourceHeight = source.PixelHeight;

            int pixelPosition = 0;

            int pixel, luminance;
            byte originalR, originalG, originalB, newR, newG, newB, originalLuminance;
            double luminancePercentage;
            for (int y = 0; y < sourceHeight && !Cancelled; y++)
            {
                for (int x = 0; x < sourceWidth; x++)
                {
                    pixel = sourcePixels[pixelPosition];
                    originalR = (byte)(pixel >> 16);
                    originalG = (byte)(pixel >> 8);
                    originalB = (byte)pixel;
                    // The weights 306 + 601 + 117 sum to 1024, so shifting right by 10 divides by
                    // 1024 and keeps the result within 0–255; pure red (255, 0, 0) gives 78030 >>
                    // 10 = 76.
                    luminance = (117 * originalB + 601 * originalG + 306 * originalR) >> 10;
                    originalLuminance = (byte)luminance;
                    luminancePercentage = originalLuminance / 255.0;

                    // The luminance fraction is the weight toward 255, so black pixels take the
                    // filter colour and white pixels get 255 on every channel.
                    newR = (byte)MathHelper.Lerp(_colorR, 255, luminancePercentage);
                    newG = (byte)MathHelper.Lerp(_colorG, 255, luminancePercentage);
                    newB = (byte)MathHelper.Lerp(_colorB, 255, luminancePercentage);

                    originalR = _blendMode[originalR, newR];
                    originalG = _blendMode[originalG, newG];
                    originalB = _blendMode[originalB, newB];

                    // write back to the bitmap
                    sourcePixels[pixelPosition] = PixelOps.GetPixelInt(originalR, originalG, originalB);

                    pixelPosition++;
                }
                // Finished rows map onto 80–100, and the last row gives exactly 100. Only values
                // that land on a multiple of 5 are reported, so with 3 rows (86, 93, 100) only 100
                // is sent.
                int overallProgress = (int)((y + 1) * 20 / (double)sourceHeight + 80);
                if (overallProgress % 5 == 0)
                {
                    UpdateProgress(overallProgress);
                }
            }
        }

        #endregion
    }
}
