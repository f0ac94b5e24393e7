/*
 * Changes colour saturation by multiplying every pixel's red, green and blue by a 3×3 colour
 * matrix. Initialize has ColorMatrix build the matrix for a factor derived from Amount and copies
 * its nine coefficients into fields. Execute applies them in place, so it needs Initialize first.
 * Alpha is dropped, and written pixels are fully opaque.
 */
using System;
using System.Windows.Media.Imaging;
using WP7.Cydemex.PropertyModel;

namespace WP7.Cydemex.Imaging.Effects
{
    [EffectCategory(EffectCategory.CorrectiveAndAdjustment, true)]
    public class Saturation : BaseEffect
    {
        #region Effect parameters

        /// <summary>
        /// Amount configuration.
        /// </summary>
        public static DoublePropertyConfiguration AmountConfiguration
        {
            get { return new DoublePropertyConfiguration(0, -100, 100); }
        }

        private double _amountProperty = AmountConfiguration.DefaultValue;

        /// <summary>
        /// Amount.
        /// </summary>
        public double Amount {
            get { return _amountProperty; }
            set { _amountProperty = AmountConfiguration.FixValue(value); }
        }

        #endregion Effect parameters

        #region Effect helper propeties

        /// <summary>
        /// Colour matrix, red compnents.
        /// </summary>
        private double _rr, _rg, _rb;

        /// <summary>
        /// Colour matrix, green compnents.
        /// </summary>
        private double _gr, _gg, _gb;

        /// <summary>
        /// Colour matrix, blue compnents.
        /// </summary>
        private double _br, _bg, _bb;

        #endregion Effect helper propeties

        public Saturation()
        {
        }

        public Saturation(WriteableBitmap bitmap)
            : base(bitmap)
        { }

        internal Saturation(BaseEffect master, WriteableBitmap bitmap, int progressBegin, int progressEnd)
            : base(master, bitmap, progressBegin, progressEnd)
        {
        }

        /// <summary>
        /// Initialize effect.
        /// </summary>
        protected override void Initialize()
        {
            // Generate the Saturation Color Matrix
            var matrix = new ColorMatrix();
            // Amount values of −100, 0 and 100 pass 0, 1 and 2 to SetSaturation.
            matrix.SetSaturation((Amount + 100) / 100);
            // The matrix is read with the input channel as the first index and the output channel
            // as the second, so new red = r·[0,0] + g·[1,0] + b·[2,0]. Each field name gives the
            // output channel first, then the input.
            _rr = matrix[0, 0];
            _rg = matrix[1, 0];
            _rb = matrix[2, 0];
            _gr = matrix[0, 1];
            _gg = matrix[1, 1];
            _gb = matrix[2, 1];
            _br = matrix[0, 2];
            _bg = matrix[1, 2];
            _bb = matrix[2, 2];
        }

        protected unsafe override void Execute()
        {
            // Initialize Source and Destination bitmap
            var sourceBitmap = Source;

            // Get source data.
            var source = sourceBitmap.Pixels;

            // Get Width and Height info.
            var width = sourceBitmap.PixelWidth;
            var height = sourceBitmap.PixelHeight;

            // Random guff.
            int progress = 0;

            // Iterate through pixel values.
            int index = 0;
            int* sourcePixels;
            fixed (int* p_source = source)
            {
                sourcePixels = p_source;

                int sourcePixel;
                byte r, g, b;
                byte newR, newG;
                for (int row = 0; row < height && !Cancelled; row++)
                {
                    for (int col = 0; col < width; col++)
                    {
                        sourcePixel = sourcePixels[index];
                        r = (byte)(sourcePixel >> 16);
                        g = (byte)(sourcePixel >> 8);
                        b = (byte)(sourcePixel);

                        // Alter Color
                        newR = MathHelper.ClampToByte((r * _rr) + (g * _rg) + (b * _rb));
                        newG = MathHelper.ClampToByte((r * _gr) + (g * _gg) + (b * _gb));
                        b = MathHelper.ClampToByte((r * _br) + (g * _bg) + (b * _bb));
                        r = newR;
                        g = newG;

                        // Write Destination color
                        sourcePixels[index] = (255 << 24) | (r << 16) | (g << 8) | b;

                        index++;
                    }

                    // Update Progress
                    progress = (int)((row + 1) * 100.0 / height);
                    // Only truncated percentages that are multiples of 5 are reported. Cancelled
                    // is checked between rows, so a cancel leaves earlier rows changed and later
                    // ones untouched.
                    if (progress % 5 == 0)
                        UpdateProgress(progress);
                }
            }
        }
    }
}
