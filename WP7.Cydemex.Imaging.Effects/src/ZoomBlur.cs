using System;
using System.Linq;
using WP7.Cydemex.Imaging;
using WP7.Cydemex.PropertyModel;

namespace WP7.Cydemex.Imaging.Effects
{
    /// <summary>
    /// Blurs the image, creating a zoom-like effect.
    /// </summary>
    [EffectCategoryAttribute(EffectCategory.Blur|EffectCategory.Popular, true, true)]
    public class ZoomBlur : BaseEffect
    {
        /// <summary>
        /// Number of scales.
        /// </summary>
        private int _totalScales;

        /// <summary>
        /// Scales.
        /// </summary>
        private double[] _scales;

        /// <summary>
        /// Center X.
        /// </summary>
        private double _centerX;

        /// <summary>
        /// Center Y.
        /// </summary>
        private double _centerY;

        /// <summary>
        /// Configuration for the <see cref="Center"/> property.
        /// </summary>
        /// <devdoc>
        /// This configuration must be static because it is used before an instance of
        /// the effect class is initialized (in the user interface).
        /// </devdoc>
        public static PointPropertyConfiguration CenterConfiguration
        {
            // The center is relative to the image middle. -1..1 maps to -0.5..1.5 times the size,
            // so the default (0, 0) is the middle and the extremes lie outside the image.
            get { return new PointPropertyConfiguration(new System.Windows.Point(0d, 0d), new System.Windows.Point(-1d, -1d), new System.Windows.Point(1d, 1d)); }
        }

        /// <summary>
        /// Configuration for the <see cref="Amount"/> property.
        /// </summary>
        /// <devdoc>
        /// This configuration must be static because it is used before an instance of
        /// the effect class is initialized (in the user interface).
        /// </devdoc>
        public static DoublePropertyConfiguration AmountConfiguration
        {
            get { return new DoublePropertyConfiguration(20, 0, 100); }
        }

        /// <summary>
        /// <see cref="PropertyConfiguration{T}.DefaultValue"/> of <see cref="Center"/>.
        /// </summary>
        private System.Windows.Point _centerProperty = CenterConfiguration.DefaultValue;

        /// <summary>
        /// <see cref="PropertyConfiguration{T}.DefaultValue"/> of <see cref="Amount"/>.
        /// </summary>
        private double _amountProperty = AmountConfiguration.DefaultValue;

        /// <summary>
        /// Initializes a new instance of the <see cref="ZoomBlur"/> class.
        /// </summary>
        public ZoomBlur()
            : base()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ZoomBlur"/> class.
        /// </summary>
        /// <param name="bitmap">
        /// The bitmap.
        /// </param>
        public ZoomBlur(System.Windows.Media.Imaging.WriteableBitmap bitmap)
            : base(bitmap)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ZoomBlur"/> class.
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
        internal ZoomBlur(BaseEffect master, System.Windows.Media.Imaging.WriteableBitmap bitmap, int progressBegin, int progressEnd)
            : base(master, bitmap, progressBegin, progressEnd)
        {
        }

        /// <summary>
        /// Zoom-in center.
        /// </summary>
        public System.Windows.Point Center
        {
            get { return this._centerProperty; }
            set { this._centerProperty = CenterConfiguration.FixValue(value); }
        }

        /// <summary>
        /// Amount of blurring.
        /// </summary>
        public double Amount
        {
            get { return this._amountProperty; }
            set { this._amountProperty = AmountConfiguration.FixValue(value); }
        }

        /// <summary>
        /// Initializes the effect.
        /// </summary>
        protected override void Initialize()
        {
            double amount = this.Amount;
            // The cast applies to amount / 50 + 1 before the multiply. This gives 15 samples below
            // Amount 50, 30 from 50 up to below 100, and 45 at 100.
            this._totalScales = Math.Max((int)((amount / 50) + 1) * 15, 1);
            this._scales = new double[this._totalScales];
            for (int i = 0; i < this._totalScales; i++)
            {
                // Scales spread evenly around 1, so samples lie both nearer to and farther from
                // the center. Amount 20 with 15 samples gives 1.03 for the first and 0.974 for the
                // last.
                this._scales[i] = 1d - ((amount / 50) * ((i - (this._totalScales / 2d)) / 100d));
            }
            this._centerX = (this.Center.X + 0.5) * this.SourceWidth;
            this._centerY = (this.Center.Y + 0.5) * this.SourceHeight;
        }

        /// <summary>
        /// Executes the effect.
        /// </summary>
        protected override void Execute()
        {
            System.Windows.Media.Imaging.WriteableBitmap bitmap = this.Source;
            int[] pixels = bitmap.Pixels;
            int width = bitmap.PixelWidth;
            int height = bitmap.PixelHeight;
            int progress = 0;
            // Samples come from this copy because the loop overwrites pixels as it goes. Reading
            // the live array would feed already blurred pixels into later ones.
            int[] pixelsBase = (int[])pixels.Clone();
            int index = 0;
            int offset, pixel;
            byte r, g, b;
            int rSum, gSum, bSum;
            double dx;
            double scale;
            double cx = this._centerX;
            double cy = this._centerY;
            double dy;

            for (int y = 0; y < height && !this.Cancelled; y++)
            {
                dy = y - cy;

                for (int x = 0; x < width; x++)
                {
                    dx = x - cx;

                    rSum = gSum = bSum = 0;

                    // The cost is width × height × sample count lookups, so Amount 100 means 45
                    // lookups per pixel.
                    for (int k = 0; k < this._totalScales; k++)
                    {
                        // The sample is the current pixel moved along the line from the center by
                        // the scale, with (int) truncating toward zero. With an off-image center
                        // or a large scale the point can fall outside the image, hence the safe
                        // position lookup.
                        scale = this._scales[k];

                        // the pixel nearest to the scaled target is used
                        offset = PixelOps.GetSafePixelPosition(width, height, (int)(dx * scale + cx), (int)(dy * scale + cy));
                        pixel = pixelsBase[offset];
                        rSum += (byte)(pixel >> 16);
                        gSum += (byte)(pixel >> 8);
                        bSum += (byte)pixel;
                    }

                    // This is a plain average. Each sum is at most 45 × 255, so it fits in an int
                    // and the quotient fits in a byte.
                    r = (byte)(rSum / this._totalScales);
                    g = (byte)(gSum / this._totalScales);
                    b = (byte)(bSum / this._totalScales);
                    // Alpha is always written as 255.
                    pixels[index] = unchecked((int)0xFF000000) | (r << 16) | (g << 8) | b;

                    index++;
                }
                progress = (((y + 1) * 100) / height);
                if (progress % 5 == 0)
                {
                    this.UpdateProgress(progress);
                }
            }
            GCHelper.Collect(pixelsBase);
        }
    }
}
