/*
 * Gives a cartoon look by passing each pixel through three stages: a saturation matrix, a lookup
 * table that raises contrast and posterizes, and a soft-light blend with a pencil-sketch pattern
 * image. Initialize derives the matrix coefficients and both tables from Intensity and Saturation,
 * so changes to those properties take effect only when it runs again. Execute builds the pattern
 * at the bitmap's size, then rewrites the pixels in place row by row and forces alpha to opaque.
 */
using System.Windows.Media.Imaging;
using WP7.Cydemex.Imaging;
using WP7.Cydemex.PropertyModel;

namespace WP7.Cydemex.Imaging.Effects
{
    [EffectCategory(EffectCategory.Artistic, true, true)]
    public class Cartoon : BaseEffect
    {
        #region Fields

        /// <summary>
        /// Soft-light table, indexed by the posterized channel value and then the matching pattern
        /// channel value.
        /// </summary>
        private byte[,] _blendMode;
        private byte[] _lut;
        /// <summary>
        /// Saturation matrix coefficients, named by output channel and then input channel, so _rg
        /// is how much green feeds red.
        /// </summary>
        private double _rr;
        private double _rg;
        private double _rb;
        private double _gr;
        private double _gg;
        private double _gb;
        private double _br;
        private double _bg;
        private double _bb;

        private double _intensityProperty = IntensityConfiguration.DefaultValue;
        private double _saturationProperty = SaturationConfiguration.DefaultValue;

        #endregion

        #region Ctor

        public Cartoon()
        {
        }

        public Cartoon(WriteableBitmap bitmap)
            : base(bitmap)
        {
        }

        internal Cartoon(BaseEffect master, WriteableBitmap bitmap, int progressBegin, int progressEnd)
            : base(master, bitmap, progressBegin, progressEnd)
        {
        }

        public static DoublePropertyConfiguration IntensityConfiguration
        {
            get
            {
                return new DoublePropertyConfiguration(25, -100, 100);
            }
        }

        public static DoublePropertyConfiguration SaturationConfiguration
        {
            get
            {
                return new DoublePropertyConfiguration(35, -100, 100);
            }
        }

        #endregion

        #region Accessors

        public double Intensity
        {
            get
            {
                return _intensityProperty;
            }
            set
            {
                _intensityProperty = IntensityConfiguration.FixValue(value);
            }
        }

        public double Saturation
        {
            get
            {
                return _saturationProperty;
            }
            set
            {
                _saturationProperty = SaturationConfiguration.FixValue(value);
            }
        }

        #endregion

        #region Methods

        protected override void Initialize()
        {
            _blendMode = BlendHelper.CreateSoftLightBlendMode(1.0);

            _lut = new byte[256];

            // Intensity in -100..100 becomes a gain of -0.5..0.5 and an opposite bias of up to
            // 128. With the default of 25, gain is 0.125 and bias is -32, so input 255 maps to
            // 128*1.125+127-32 = 239 and input 0 clamps to 0.
            double bias = (-Intensity) / 2.0 / 100.0 * 256;
            double gain = Intensity / 2.0 / 100.0;

            for (int i = 0; i < 256; i++)
            {
                double a = (i - 127) * (gain + 1) + 127;
                a += bias;
                _lut[i] = MathHelper.ClampToByte(a);
            }
            // Posterizes the contrast result to 16 levels spaced about 17 apart; for example, 239
            // scales to 14.06, rounds to 14 and maps back to 238.
            const int levels = 15;
            for (int i = 0; i < 256; i++)
            {
                double a = (_lut[i]) / 255.0;
                a *= levels;
                a = MathHelper.Round(a);
                a /= levels;
                _lut[i] = (byte)(a * 255.0);
            }

            var cm = new ColorMatrix();
            // Saturation in -100..100 maps to a factor of 0..2; the default of 35 gives 1.35.
            cm.SetSaturation((this.Saturation + 100.0) / 100.0, ColorMatrix.Order.Append);

            _rr = cm[0, 0];
            _rg = cm[1, 0];
            _rb = cm[2, 0];
            _gr = cm[0, 1];
            _gg = cm[1, 1];
            _gb = cm[2, 1];
            _br = cm[0, 2];
            _bg = cm[1, 2];
            _bb = cm[2, 2];
        }

        protected override void Execute()
        {
            var bitmap = Source;
            var pixels = bitmap.Pixels;
            int width = bitmap.PixelWidth;
            int height = bitmap.PixelHeight;

            int progress = 0;
            int[] patternPixels = null;

            // The pattern is built through CrossThreadContext. Its pixels are cloned so the array
            // stays usable after the bitmaps are handed to GCHelper.Collect. The loop below
            // indexes it with the same p as the source, so it must be width*height long.
            CrossThreadContext(() =>
            {
                var patternImage = new BitmapImage();
                patternImage.CreateOptions = BitmapCreateOptions.None;
                patternImage.SetSource(GetType().Assembly.GetManifestResourceStream("WP7.Cydemex.Imaging.Effects.Resources.Images.PencilSketchPattern.png"));

                var pattern = new WriteableBitmap(patternImage);
                var patternedBitmap = BitmapOps.GenerateBitmapWithPattern(width, height, pattern);
                patternPixels = (int[])patternedBitmap.Pixels.Clone();

                GCHelper.Collect(patternImage, pattern, patternedBitmap);
            });

            int p = 0;
            for (int y = 0; y < height && !Cancelled; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    int pixel = pixels[p];
                    byte r1 = (byte)(pixel >> 16);
                    byte g1 = (byte)(pixel >> 8);
                    byte b1 = (byte)pixel;

                    pixel = patternPixels[p];
                    byte r2 = (byte)(pixel >> 16);
                    byte g2 = (byte)(pixel >> 8);
                    byte b2 = (byte)pixel;

                    // Green and blue take the pixel's own red and green, not those just written.
                    byte r0 = r1, g0 = g1;
                    r1 = MathHelper.ClampToByte(r1 * _rr + g1 * _rg + b1 * _rb);
                    g1 = MathHelper.ClampToByte(r0 * _gr + g1 * _gg + b1 * _gb);
                    b1 = MathHelper.ClampToByte(r0 * _br + g0 * _bg + b1 * _bb);

                    // Order matters: saturation first, then contrast and posterizing through _lut,
                    // then the blend, with the pattern as the second index.
                    r1 = _blendMode[_lut[r1], r2];
                    g1 = _blendMode[_lut[g1], g2];
                    b1 = _blendMode[_lut[b1], b2];

                    pixels[p] = unchecked((int)0xff000000) | (r1 << 16) | (g1 << 8) | b1;

                    p++;
                }

                progress = (int)((y + 1) * 100.0 / height);

                if (progress % 5 == 0)
                    UpdateProgress(progress);
            }
        }

        #endregion
    }
}
