using System.Windows.Media.Imaging;
using WP7.Cydemex.PropertyModel;

namespace WP7.Cydemex.Imaging.Effects
{
    /// <summary>
    /// Boosts saturation with a colour matrix. The diagonal gain is above 1 and every off-diagonal
    /// term is negative.
    /// </summary>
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
            // Value 0..100 maps angle to 0.25..0.75. Each row adds up to 1 + angle - 2 * angle / 2
            // = 1, so greys pass through unchanged. The default 50 gives 1.5 on the diagonal and
            // -0.25 elsewhere.
            double angle = (Value / 100) / 2 + 0.25;
            double coeff = -angle / 2.0;
            _rrgain = 1 + angle;
            _rggain = coeff; 
            _rbgain = coeff;
            _grgain = coeff; 
            _gggain = 1 + angle; 
            _gbgain = coeff;
            _brgain = coeff; 
            _bggain = coeff; 
            _bbgain = 1 + angle; 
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
                    //get pixel components
                    int _p = _pixels[x];
                    byte r = (byte)(_p >> 16);
                    byte g = (byte)(_p >> 8);
                    byte b = (byte)_p;

                    // Results outside 0..255 are clamped. For example, red (200, 0, 0) at the
                    // default gives 300 and clamps to 255. Green and blue take the pixel's own red
                    // and green, not those just written.
                    byte r0 = r, g0 = g;
                    r = MathHelper.ClampToByte(_rrgain * r + _rggain * g + _rbgain * b);
                    g = MathHelper.ClampToByte(_grgain * r0 + _gggain * g + _gbgain * b);
                    b = MathHelper.ClampToByte(_brgain * r0 + _bggain * g0 + _bbgain * b);

                    //write result back
                    _pixels[x] = unchecked((int)0xFF000000 | (r << 16) | (g << 8) | b);
                    x++;
                }

                _progress = (int)((y + 1) * 100.0 / _height);
                if (_progress % 5 == 0) UpdateProgress(_progress);
            }
        }

        #endregion
    }
}
