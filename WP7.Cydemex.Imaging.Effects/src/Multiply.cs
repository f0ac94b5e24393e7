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

            var multiplier = Multiplier / 100;
            for (int i = 0; i < 256; i++)
            {
                _lut[i] = MathHelper.ClampToByte((double)i * multiplier);
            }
        }

        protected override void Execute()
        {
            WriteableBitmap a = Source;
            int[] _pixels = a.Pixels;
            int _width = a.PixelWidth;
            int _height = a.PixelHeight;
            int _progress = 0;

            int x = 0;
            for (int y = 0; y < _height && !Cancelled; y++)
            {
                for (int i = 0; i < _width; i++)
                {
                    //get pixel componentas    
                    int _p = _pixels[x];
                    byte r = (byte)(_p >> 16);
                    byte g = (byte)(_p >> 8);
                    byte b = (byte)_p;

                    r = _lut[r];
                    g = _lut[g];
                    b = _lut[b];

                    // Alpha is always written as fully opaque, whatever the source alpha was.
                    _pixels[x] = unchecked((int)0xFF000000 | (r << 16) | (g << 8) | (b));
                    x++;
                }

                _progress = (int)((y + 1) * 100.0 / _height);
                if (_progress % 5 == 0) UpdateProgress(_progress);
            }
        }


        #endregion

    }
}
