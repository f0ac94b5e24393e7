/*
 * Turns each pixel into green-only monochrome: a weighted sum of the channels becomes green, red
 * and blue are set to zero, and alpha is forced opaque. When Inverted is true, green is flipped to
 * 255 - g. Execute copies the flag into a local when it starts, so changing Inverted during a run
 * has no effect on that run.
 */
using System.Windows.Media.Imaging;
using WP7.Cydemex.PropertyModel;

namespace WP7.Cydemex.Imaging.Effects
{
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
            WriteableBitmap bitmap = Source;
            int[] pixels = bitmap.Pixels;
            int width = bitmap.PixelWidth;
            int height = bitmap.PixelHeight;
            int progress = 0;
            bool inverted = this.Inverted;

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

                    //hijau
                    g = MathHelper.ClampToByte(((r * 20) + (g * 60) + (b * 10)) / 100);
                    if (inverted) g = (byte)(255 - g);
                    r = 0;
                    b = 0;

                    //write result back
                    pixels[index] = unchecked((int)0xFF000000 | (r << 16) | (g << 8) | (b));
                    index++;
                }

                // Progress rises from 1 to 100 across the rows, and only multiples of 5 are passed
                // to UpdateProgress.
                progress = (int)((y + 1) * 100.0 / height);
                if (progress % 5 == 0) UpdateProgress(progress);
            }
        }

        #endregion
    }
}
