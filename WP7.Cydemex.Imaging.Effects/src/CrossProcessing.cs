/*
 * Applies a per-channel contrast change that pivots each channel around 127, with separate
 * strengths for red, green and blue. Initialize builds three 256-entry lookup tables from the Red,
 * Green and Blue settings. Execute replaces each channel of every pixel with its table entry and
 * writes the pixel back fully opaque. The tables are fields filled by Initialize, so Execute
 * depends on it having run first.
 */
using System.Windows.Media.Imaging;
using WP7.Cydemex.PropertyModel;

namespace WP7.Cydemex.Imaging.Effects
{
    [EffectCategory(EffectCategory.SpecialEffects)]
    public class CrossProcessing : BaseEffect
    {
        // luts
        private byte[] _lutR, _lutG, _lutB;

        #region Configurations
        public static DoublePropertyConfiguration RedConfiguration
        {
            get { return new DoublePropertyConfiguration(0, -100, 100); }
        }
        
        public static DoublePropertyConfiguration GreenConfiguration
        {
            get { return new DoublePropertyConfiguration(50, -100, 100); }
        }

        public static DoublePropertyConfiguration BlueConfiguration
        {
            get { return new DoublePropertyConfiguration(-50, -100, 100); }
        }
        #endregion

        #region Properties
        private double _redProperty = RedConfiguration.DefaultValue;
        public double Red
        {
            get { return _redProperty; }
            set { _redProperty = RedConfiguration.FixValue(value); }
        }

        private double _greenProperty = GreenConfiguration.DefaultValue;
        public double Green
        {
            get { return _greenProperty; }
            set { _greenProperty = GreenConfiguration.FixValue(value); }
        }

        private double _blueProperty = BlueConfiguration.DefaultValue;
        public double Blue
        {
            get { return _blueProperty; }
            set { _blueProperty = BlueConfiguration.FixValue(value); }
        }
        #endregion

        public CrossProcessing()
            : base()
        {
        }

        public CrossProcessing(WriteableBitmap bitmap)
            : base(bitmap)
        {
        }

        internal CrossProcessing(BaseEffect master, WriteableBitmap bitmap, int progressBegin, int progressEnd)
            : base(master, bitmap, progressBegin, progressEnd)
        {
        }

        protected override void Initialize()
        {
            _lutR = new byte[256];
            _lutG = new byte[256];
            _lutB = new byte[256];

            // modification factors
            var rf = Red / 100;
            var gf = Green / 100;
            var bf = Blue / 100;

            int i;
            for (i = 0; i < 256; i++)
            {
                _lutR[i] = MathHelper.ClampToByte((i - 127) * (rf + 1) + 127);
                // Green at its default of 50 gives a slope of 1.5. Input 200 maps to 73 * 1.5 +
                // 127 = 236.5 and input 50 maps to -77 * 1.5 + 127 = 11.5, both before
                // ClampToByte.
                _lutG[i] = MathHelper.ClampToByte((i - 127) * (gf + 1) + 127);
                _lutB[i] = MathHelper.ClampToByte((i - 127) * (bf + 1) + 127);
            }
        }

        protected override void Execute()
        {
            var bitmap = Source;

            //local data
            var pixels = bitmap.Pixels;
            int width = bitmap.PixelWidth;
            int height = bitmap.PixelHeight;
            int progress = 0;

            int p;
            
            int x, y;
            int i = 0;
            
            for (y = 0; y < height && !Cancelled; ++y)
            {
                for (x = 0; x < width; ++x, ++i)
                {
                	p = pixels[i];
                    // Bits 16..23 go through _lutR, bits 8..15 through _lutG, and bits 0..7
                    // through _lutB.
                    byte r = (byte)(p >> 16);
                    byte g = (byte)(p >> 8);
                    byte b = (byte)p;

                    r = _lutR[r];
                    g = _lutG[g];
                    b = _lutB[b];

                    // Alpha is forced to 0xff whatever the source alpha was.
                    pixels[i] = unchecked((int)0xff000000 | (r << 16) | (g << 8) | (b));
                }

                //update progress
                progress = (int)(((y + 1) * 100.0) / height);
                if ((progress % 5) == 0)
                {
                    UpdateProgress(progress);
                }
            }
        }
    }
}
