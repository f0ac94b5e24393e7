using System.Windows.Media.Imaging;
using WP7.Cydemex.PropertyModel;

namespace WP7.Cydemex.Imaging.Effects
{
    /// <summary>
    /// Greyscale with weights tilted toward green, kept only in the green channel. Red and blue are
    /// zeroed.
    /// </summary>
    [EffectCategory(EffectCategory.Filter, true)]
    public class NightVision : BaseEffect
    {
        #region properties configurations

        public static BooleanPropertyConfiguration InvertedConfiguration
        {
            get { return new BooleanPropertyConfiguration(false); }
        }

        #endregion

        #region private properties

        private bool _invertedProperty = InvertedConfiguration.DefaultValue;

        #endregion

        #region public properties

        public bool Inverted
        {
            get { return _invertedProperty; }
            set { _invertedProperty = InvertedConfiguration.FixValue(value); }
        }

        #endregion

        #region constructors

        public NightVision()
        {
        }

        public NightVision(WriteableBitmap bitmap)
            : base(bitmap)
        {
        }

        internal NightVision(BaseEffect master, WriteableBitmap bitmap, int progressBegin, int progressEnd)
            : base(master, bitmap, progressBegin, progressEnd)
        {
        }

        #endregion

        #region effect impl

        protected override void Initialize()
        {
        }

        protected override void Execute()
        {
            WriteableBitmap a = Source;
            int[] _pixels = a.Pixels;
            int _width = a.PixelWidth;
            int _height = a.PixelHeight;
            int _progress = 0;
            bool _inverted = this.Inverted;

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

                    //hijau
                    g = MathHelper.ClampToByte(((r * 20) + (g * 60) + (b * 10)) / 100);
                    // Inverted makes bright areas dark. The output stays green-only either way.
                    if (_inverted) g = (byte)(255 - g);
                    r = 0;
                    b = 0;

                    //write result back
                    _pixels[x] = unchecked((int)0xFF000000 | (r << 16) | (g << 8) | (b));
                    x++;
                }

                // Progress only goes out when the integer percent is a multiple of 5. On short
                // images, rows that land between multiples send nothing.
                _progress = (int)((y + 1) * 100.0 / _height);
                if (_progress % 5 == 0) UpdateProgress(_progress);
            }
        }

        #endregion
    }
}
