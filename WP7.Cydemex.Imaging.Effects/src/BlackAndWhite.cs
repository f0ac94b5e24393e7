/*
 * Turns each pixel of the bitmap grey in place. Initialize turns the three balance percentages
 * into factors, and Execute writes the weighted sum of red, green and blue into all three
 * channels. Execute reads only those factors, so Initialize has to run first on the current
 * balances. Alpha is dropped, and every written pixel is fully opaque.
 */
using System;
using System.Windows.Media.Imaging;
using WP7.Cydemex.PropertyModel;

namespace WP7.Cydemex.Imaging.Effects
{
    [EffectCategory(EffectCategory.DetailsAndTexture, true)]
    public class BlackAndWhite : BaseEffect
    {
        #region Effect parameters

        /// <summary>
        /// Red balance configuration.
        /// </summary>
        public static DoublePropertyConfiguration RedBalanceConfiguration
        {
            // Each access builds a new configuration object. The field initialisers and setters
            // below read DefaultValue or FixValue from that fresh instance.
            get { return new DoublePropertyConfiguration(40, -200, 200); }
        }

        /// <summary>
        /// Green balance configuration.
        /// </summary>
        public static DoublePropertyConfiguration GreenBalanceConfiguration
        {
            get { return new DoublePropertyConfiguration(40, -200, 200); }
        }

        /// <summary>
        /// Blue balance configuration.
        /// </summary>
        public static DoublePropertyConfiguration BlueBalanceConfiguration
        {
            get { return new DoublePropertyConfiguration(20, -200, 200); }
        }

        private double _redBalanceProperty = RedBalanceConfiguration.DefaultValue;

        private double _greenBalanceProperty = GreenBalanceConfiguration.DefaultValue;

        private double _blueBalanceProperty = BlueBalanceConfiguration.DefaultValue;

        /// <summary>
        /// Red balance.
        /// </summary>
        public double RedBalance { 
            get { return _redBalanceProperty; }
            // Setters store the value after FixValue. Execute reads only the factors Initialize
            // computes, so a balance set later is not seen until Initialize runs again.
            set { _redBalanceProperty = RedBalanceConfiguration.FixValue(value); }
        }

        /// <summary>
        /// Green balance.
        /// </summary>
        public double GreenBalance
        {
            get { return _greenBalanceProperty; }
            set { _greenBalanceProperty = GreenBalanceConfiguration.FixValue(value); }
        }

        /// <summary>
        /// Blue balance.
        /// </summary>
        public double BlueBalance
        {
            get { return _blueBalanceProperty; }
            set { _blueBalanceProperty = BlueBalanceConfiguration.FixValue(value); }
        }

        #endregion Effect parameters

        /// <summary>
        /// Red balance factor.
        /// </summary>
        private double _rBalance;

        /// <summary>
        /// Green balance factor.
        /// </summary>
        private double _gBalance;

        /// <summary>
        /// Blue balance factor.
        /// </summary>
        private double _bBalance;

        public BlackAndWhite()
        {
        }

        public BlackAndWhite(WriteableBitmap bitmap)
            : base(bitmap)
        { }

        internal BlackAndWhite(BaseEffect master, WriteableBitmap bitmap, int progressBegin, int progressEnd)
            : base(master, bitmap, progressBegin, progressEnd)
        {
        }

        /// <summary>
        /// Initialize effect.
        /// </summary>
        protected override void Initialize()
        {
            // Converts percent to factor. Balances of 40, 40 and 20 become 0.4, 0.4 and 0.2, which
            // add to 1, so a grey pixel keeps its level. A negative balance subtracts that
            // channel.
            _rBalance = RedBalance / 100;
            _gBalance = GreenBalance / 100;
            _bBalance = BlueBalance / 100;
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
            // fixed pins the Pixels array so the pointer stays valid. index walks it row by row,
            // so the loops assume it holds width × height values.
            fixed (int* p_source = source)
            {
                sourcePixels = p_source;

                int sourcePixel;
                byte r, g, b, y;
                // Cancelled is checked only between rows. A cancel therefore leaves the finished
                // rows grey and the rest untouched in the same array.
                for (int row = 0; row < height && !Cancelled; row++)
                {
                    for (int col = 0; col < width; col++)
                    {
                        sourcePixel = sourcePixels[index];
                        // Pixels holds 32-bit ARGB values. The shifts and byte casts keep bits
                        // 16–23, 8–15 and 0–7 as red, green and blue, and alpha is ignored.
                        r = (byte)(sourcePixel >> 16);
                        g = (byte)(sourcePixel >> 8);
                        b = (byte)(sourcePixel);


                        // With factors 0.4, 0.4 and 0.2, pixel (200, 100, 50) gives 80 + 40 + 10 =
                        // 130. Factors that are negative or that add to more than 1 can push the
                        // sum below 0 or above 255, hence ClampToByte.
                        y = MathHelper.ClampToByte((_rBalance * r) + (_gBalance * g) +
                                                   (_bBalance * b));
                        r = y;
                        g = y;
                        b = y;

                        // Write Destination color
                        sourcePixels[index] = (255 << 24) | (r << 16) | (g << 8) | b;

                        index++;
                    }

                    // Update Progress
                    progress = (int)((row + 1) * 100.0 / height);
                    // The truncated percentage is reported only on multiples of 5. With height 7
                    // the rows give 14, 28, 42, 57, 71, 85 and 100, so only 100 is sent.
                    if (progress % 5 == 0)
                        UpdateProgress(progress);
                }
            }
        }
    }
}
