/*
 * Boosts colour saturation with a 3 by 3 channel-mixing matrix. Initialize turns Value into nine
 * gains, and Execute applies them to every pixel in place, clamping each result and forcing alpha
 * opaque. Execute depends on those gains: if they stayed at their 0.0 start values, every product
 * would be zero. Changing Value after Initialize has no effect until Initialize runs again.
 */
using System.Windows.Media.Imaging;
using WP7.Cydemex.PropertyModel;

namespace WP7.Cydemex.Imaging.Effects
{
    [EffectCategory(EffectCategory.Enhancement, true)]
    public class Velvia : BaseEffect
    {
        #region filter properties config

        public static DoublePropertyConfiguration ValueConfiguration
        {
            get { return new DoublePropertyConfiguration(50, 0, 100); }
        }

        #endregion

        #region private fields

        /// <summary>
        /// These are the matrix gains. The first letter names the output channel and the second the
        /// input channel it weights, so _rggain scales green's contribution to red.
        /// </summary>
        private double _rrgain = 0.0;
        private double _rggain = 0.0;
        private double _rbgain = 0.0;
        private double _grgain = 0.0;
        private double _gggain = 0.0;
        private double _gbgain = 0.0;
        private double _brgain = 0.0;
        private double _bggain = 0.0;
        private double _bbgain = 0.0;

        #endregion

        #region private properties

        private double _valueProperty = ValueConfiguration.DefaultValue;
        #endregion

        #region effect properties

        /// <summary>
        /// Value is only stored here; Initialize reads it to derive the gains. Value 0 gives amount
        /// 0.25 (diagonal 1.25, others -0.125), and 100 gives 0.75 (diagonal 1.75, others -0.375).
        /// </summary>
        public double Value
        {
            get { return _valueProperty; }
            set { _valueProperty = ValueConfiguration.FixValue(value); }
        }

        #endregion

        #region constructors

        public Velvia()
        {
        }

        public Velvia(WriteableBitmap bitmap)
            : base(bitmap)
        {
        }

        internal Velvia(BaseEffect master, WriteableBitmap bitmap, int progressBegin, int progressEnd)
            : base(master, bitmap, progressBegin, progressEnd)
        {
        }

        #endregion

        #region effect impl

        protected override void Initialize()
        {
            // Value 0..100 maps amount to 0.25..0.75. Each row adds up to
            // 1 + amount - 2 * amount / 2 = 1, so greys pass through unchanged. The default 50
            // gives 1.5 on the diagonal and -0.25 elsewhere.
            double amount = (Value / 100) / 2 + 0.25;
            double coeff = -amount / 2.0;
            _rrgain = 1 + amount;
            _rggain = coeff; 
            _rbgain = coeff;
            _grgain = coeff; 
            _gggain = 1 + amount; 
            _gbgain = coeff;
            _brgain = coeff; 
            _bggain = coeff; 
            _bbgain = 1 + amount; 
        }

        protected override void Execute()
        {
            WriteableBitmap bitmap = Source;
            int[] pixels = bitmap.Pixels;
            int width = bitmap.PixelWidth;
            int height = bitmap.PixelHeight;
            int progress = 0;

            int index = 0;
            for (int y = 0; y < height && !Cancelled; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    //get pixel components
                    int pixel = pixels[index];
                    byte r = (byte)(pixel >> 16);
                    byte g = (byte)(pixel >> 8);
                    byte b = (byte)pixel;

                    // Results outside 0..255 are clamped. For example, red (200, 0, 0) at the
                    // default gives 300 and clamps to 255. Green and blue take the pixel's own red
                    // and green, not those just written.
                    byte r0 = r, g0 = g;
                    // At the default gains, (100, 50, 50) becomes red 150 - 12.5 - 12.5 = 125, and
                    // green and blue each -25 + 75 - 12.5 = 37.5, so the gap between the dominant
                    // channel and the others widens.
                    r = MathHelper.ClampToByte(_rrgain * r + _rggain * g + _rbgain * b);
                    g = MathHelper.ClampToByte(_grgain * r0 + _gggain * g + _gbgain * b);
                    b = MathHelper.ClampToByte(_brgain * r0 + _bggain * g0 + _bbgain * b);

                    //write result back
                    pixels[index] = unchecked((int)0xFF000000 | (r << 16) | (g << 8) | b);
                    index++;
                }

                // Progress rises from 1 to 100 across the rows, and only multiples of 5 are
                // reported.
                progress = (int)((y + 1) * 100.0 / height);
                if (progress % 5 == 0) UpdateProgress(progress);
            }
        }

        #endregion
    }
}
