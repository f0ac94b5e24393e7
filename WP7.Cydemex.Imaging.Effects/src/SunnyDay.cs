/*
 * Produces a glow by screen-blending the image with a blurred copy of itself. Execute keeps a copy
 * of the original pixels and blurs the bitmap in place with a BoxBlur whose radius is the rounded
 * Smoothness. It then combines each original channel with the blurred one through the screen table
 * built in Initialize. Progress runs 1..80 during the blur and 80..100 during the blend, and alpha
 * is forced to opaque.
 */
using System.Windows.Media.Imaging;
using WP7.Cydemex.Imaging;
using WP7.Cydemex.PropertyModel;

namespace WP7.Cydemex.Imaging.Effects
{
    [EffectCategory(EffectCategory.Blurs, true, true)]
    public class SunnyDay : BaseEffect
    {
        #region Fields

        private byte[,] _blendMode;

        private double _smoothnessProperty = SmoothnessConfiguration.DefaultValue;

        #endregion

        #region Ctor

        public SunnyDay()
        {
        }

        public SunnyDay(WriteableBitmap bitmap)
            : base(bitmap)
        {
        }

        internal SunnyDay(BaseEffect master, WriteableBitmap bitmap, int progressBegin, int progressEnd)
            : base(master, bitmap, progressBegin, progressEnd)
        {
        }

        public static DoublePropertyConfiguration SmoothnessConfiguration
        {
            get
            {
                return new DoublePropertyConfiguration(5, 0, 20);
            }
        }

        #endregion

        #region Accessors

        public double Smoothness
        {
            get
            {
                return _smoothnessProperty;
            }
            set
            {
                _smoothnessProperty = SmoothnessConfiguration.FixValue(value);
            }
        }

        #endregion

        #region Methods

        protected override void Initialize()
        {
            _blendMode = BlendHelper.CreateScreenBlendMode(1.0);
        }

        protected override void Execute()
        {
            var bitmap = Source;
            var pixels = bitmap.Pixels;
            int width = bitmap.PixelWidth;
            int height = bitmap.PixelHeight;

            int progress = 0;
            // The copy is taken before the blur because the loop below reads the blurred result
            // back from pixels and needs the unblurred values separately.
            var originalPixels = (int[])pixels.Clone();

            UpdateProgress(1);

            // Runs as a child of this effect over the progress span 1..80. Smoothness is rounded
            // to an integer radius, so 3.4 gives a radius of 3.
            new BoxBlur(this, bitmap, 1, 80)
                {
                    Radius = MathHelper.Round(Smoothness)
                }.
                Apply();

            int p = 0;

            for (int y = 0; y < height && !Cancelled; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    int originalPixel = originalPixels[p];
                    byte originalR = (byte)(originalPixel >> 16);
                    byte originalG = (byte)(originalPixel >> 8);
                    byte originalB = (byte)originalPixel;

                    int pixel = pixels[p];
                    byte r = (byte)(pixel >> 16);
                    byte g = (byte)(pixel >> 8);
                    byte b = (byte)pixel;

                    // The original channel is the first index into the screen table and the
                    // blurred channel is the second.
                    r = _blendMode[originalR, r];
                    g = _blendMode[originalG, g];
                    b = _blendMode[originalB, b];

                    pixels[p] = unchecked((int)0xff000000) | (r << 16) | (g << 8) | b;

                    p++;
                }

                progress = (int)((y + 1) * 20.0 / height + 80.0);

                if (progress % 5 == 0)
                    UpdateProgress(progress);
            }

            GCHelper.Collect(originalPixels);
        }

        #endregion
    }
}
