/*
 * Scales the red, green and blue channels of each pixel by Multiplier percent, in place in the
 * source's pixel array. Initialize fills a 256-entry table from the current Multiplier. Execute
 * then maps each channel through that table row by row, stopping between rows if Cancelled is set
 * and reporting progress from 0 to 100.
 */
using System.Windows.Media.Imaging;
using WP7.Cydemex.PropertyModel;

namespace WP7.Cydemex.Imaging.Effects
{
    /// <summary>
    /// Scales every colour channel by Multiplier percent. 100 leaves the image unchanged.
    /// </summary>
    [EffectCategory(EffectCategory.Adjustment, true)]
    public class Multiply : BaseEffect
    {
        #region private fields

        /// <summary>
        /// Maps each input channel value to its scaled value. It reflects Multiplier as it was when
        /// Initialize ran, so Execute has to follow Initialize.
        /// </summary>
        private byte[] _lut;

        #endregion

        #region properties configs

        public static DoublePropertyConfiguration MultiplierConfiguration
        {
            get { return new DoublePropertyConfiguration(100, 0, 200); }
        }

        #endregion

        #region properties values

        private double _multiplierProperty = MultiplierConfiguration.DefaultValue;

        public double Multiplier
        {
            get { return _multiplierProperty; }
            set { _multiplierProperty = MultiplierConfiguration.FixValue(value); }
        }

        #endregion

        #region constructor

        public Multiply()
        {
        }

        public Multiply(WriteableBitmap bitmap)
            : base(bitmap)
        {
        }

        internal Multiply(BaseEffect master, WriteableBitmap bitmap, int progressBegin, int progressEnd)
            : base(master, bitmap, progressBegin, progressEnd)
        {
        }

        #endregion

        #region effect impl

        protected override void Initialize()
        {
            // Built once per run, so each pixel needs only three table lookups. For example,
            // Multiplier 150 turns 100 into 150, and 200 would be 300 and clamps to 255.
            _lut = new byte[256];

            // Multiplier is a double, so this is real division. 50 gives 0.5, and 0 gives 0, which
            // turns every channel to 0.
            var multiplier = Multiplier / 100;
            for (int i = 0; i < 256; i++)
            {
                _lut[i] = MathHelper.ClampToByte(i * multiplier);
            }
        }

        protected override void Execute()
        {
            WriteableBitmap bitmap = Source;
            int[] pixels = bitmap.Pixels;
            int width = bitmap.PixelWidth;
            int height = bitmap.PixelHeight;
            int progress = 0;

            int index = 0;
            // Cancelled is checked only between rows. Rows already written stay modified.
            for (int y = 0; y < height && !Cancelled; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    //get pixel componentas    
                    int pixel = pixels[index];
                    byte r = (byte)(pixel >> 16);
                    byte g = (byte)(pixel >> 8);
                    byte b = (byte)pixel;

                    r = _lut[r];
                    g = _lut[g];
                    b = _lut[b];

                    // Alpha is always written as fully opaque, whatever the source alpha was.
                    pixels[index] = unchecked((int)0xFF000000 | (r << 16) | (g << 8) | (b));
                    index++;
                }

                // The last row always gives 100. For a 7-row image the rows give 14, 28, 42, 57,
                // 71, 85 and 100, so only 100 is reported.
                progress = (int)((y + 1) * 100.0 / height);
                if (progress % 5 == 0) UpdateProgress(progress);
            }
        }


        #endregion

    }
}
