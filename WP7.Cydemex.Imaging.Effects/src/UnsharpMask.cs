using System.Linq;
using WP7.Cydemex.Imaging;
using WP7.Cydemex.PropertyModel;

namespace WP7.Cydemex.Imaging.Effects
{
    /// <summary>
    /// Sharpens the image by subtracting an unsharp (blurred) mask from it.
    /// </summary>
    [EffectCategoryAttribute(EffectCategory.Detail|EffectCategory.Sharpen, true, true)]
    public class UnsharpMask : BaseEffect
    {
        /// <summary>
        /// Blend mode look-up table.
        /// </summary>
        private byte[,] _blendMode;

        /// <summary>
        /// Configuration for the <see cref="Amount"/> property.
        /// </summary>
        /// <devdoc>
        /// This configuration must be static because it is used before an instance of
        /// the effect class is initialized (in the user interface).
        /// </devdoc>
        public static DoublePropertyConfiguration AmountConfiguration
        {
            get { return new DoublePropertyConfiguration(25, 0, 100); }
        }

        /// <summary>
        /// Configuration for the <see cref="Radius"/> property.
        /// </summary>
        /// <devdoc>
        /// This configuration must be static because it is used before an instance of
        /// the effect class is initialized (in the user interface).
        /// </devdoc>
        public static DoublePropertyConfiguration RadiusConfiguration
        {
            get { return new DoublePropertyConfiguration(5, 0, 20); }
        }

        /// <summary>
        /// <see cref="PropertyConfiguration{T}.DefaultValue"/> of <see cref="Amount"/>.
        /// </summary>
        private double _amountProperty = AmountConfiguration.DefaultValue;

        /// <summary>
        /// <see cref="PropertyConfiguration{T}.DefaultValue"/> of <see cref="Radius"/>.
        /// </summary>
        private double _radiusProperty = RadiusConfiguration.DefaultValue;

        /// <summary>
        /// Initializes a new instance of the <see cref="UnsharpMask"/> class.
        /// </summary>
        public UnsharpMask()
            : base()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="UnsharpMask"/> class.
        /// </summary>
        /// <param name="bitmap">
        /// The bitmap.
        /// </param>
        public UnsharpMask(System.Windows.Media.Imaging.WriteableBitmap bitmap)
            : base(bitmap)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="UnsharpMask"/> class.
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
        internal UnsharpMask(BaseEffect master, System.Windows.Media.Imaging.WriteableBitmap bitmap, int progressBegin, int progressEnd)
            : base(master, bitmap, progressBegin, progressEnd)
        {
        }

        /// <summary>
        /// Amount of sharpening.
        /// </summary>
        public double Amount
        {
            get { return this._amountProperty; }
            set { this._amountProperty = AmountConfiguration.FixValue(value); }
        }

        /// <summary>
        /// Radius.
        /// </summary>
        public double Radius
        {
            get { return this._radiusProperty; }
            set { this._radiusProperty = RadiusConfiguration.FixValue(value); }
        }

        /// <summary>
        /// Initializes the effect.
        /// </summary>
        protected override void Initialize()
        {
            // Amount is scaled so the default 25 gives a factor of 1 and the maximum 100 gives 4.
            double amount = this.Amount / 25d;

            /* pre-calculate the blend mode values */
            this._blendMode = new byte[256, 256];
            for (int j = 0; j < 256; j++)
            {
                for (int i = 0; i < 256; i++)
                {
                    // The table is indexed [original intensity, blurred intensity]. The scaled
                    // difference is clamped to the byte range, so where the blurred value is equal
                    // or higher the adjustment is 0. With factor 1, intensities 150 and 130 give
                    // +20.
                    this._blendMode[i, j] = MathHelper.ClampToByte((i - j) * amount);
                }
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

            /* backup copy needed */
            int[] pixelsBase = (int[])pixels.Clone();

            /* apply gaussian blur with given radius */
            this.UpdateProgress(1);
            // The blur runs on the same bitmap, so afterwards pixels holds the blurred image and
            // pixelsBase the original. The clone above must therefore come first. The radius is
            // rounded to a whole number, and the blur's progress fills 1..80.
            new GaussianBlur(this, bitmap, 1, 80)
            {
                Radius = MathHelper.Round(this.Radius)
            }.Apply();

            /* compose "blurred" image and unsharp mask image using the difference blend mode */
            int index = 0;
            int pixel;
            byte r, g, b;
            byte r2, g2, b2;
            byte intensity;
            byte offset;

            for (int y = 0; y < height && !this.Cancelled; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    /* calculate intensity weighted difference */
                    pixel = pixelsBase[index];
                    r = (byte)(pixel >> 16);
                    g = (byte)(pixel >> 8);
                    b = (byte)pixel;
                    pixel = pixels[index];
                    r2 = (byte)(pixel >> 16);
                    g2 = (byte)(pixel >> 8);
                    b2 = (byte)pixel;
                    // This is fixed-point luma: the weights add up to 1024, so the shift by 10
                    // yields 0..255 and the byte cast never truncates.
                    intensity = (byte)((117 * b + 601 * g + 306 * r) >> 10);
                    offset = this._blendMode[intensity, (byte)((117 * b2 + 601 * g2 + 306 * r2) >> 10)];

                    /* assign new color */
                    r = MathHelper.ClampToByte(r + offset);
                    g = MathHelper.ClampToByte(g + offset);
                    b = MathHelper.ClampToByte(b + offset);
                    // The same offset is added to all three channels. Alpha is always written as
                    // 255.
                    pixels[index] = unchecked((int)0xFF000000) | (r << 16) | (g << 8) | b;

                    index++;
                }
                // Rows map onto 80..100, following the blur's share of the progress.
                progress = (int)(((y + 1) * 20d) / height + 80);
                if (progress % 5 == 0)
                {
                    this.UpdateProgress(progress);
                }
            }
            GCHelper.Collect(pixelsBase);
        }
    }
}
