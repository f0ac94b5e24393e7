using WP7.Cydemex.Imaging;
using WP7.Cydemex.PropertyModel;

namespace WP7.Cydemex.Imaging.Effects
{
    /// <summary>
    /// Inverts colors of the image.
    /// </summary>
    [EffectCategoryAttribute(EffectCategory.Popular, false, true)]
    public class Invert : BaseEffect
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Invert"/> class.
        /// </summary>
        public Invert()
            : base()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Invert"/> class.
        /// </summary>
        /// <param name="bitmap">
        /// The bitmap.
        /// </param>
        public Invert(System.Windows.Media.Imaging.WriteableBitmap bitmap)
            : base(bitmap)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Invert"/> class.
        /// </summary>
        /// <param name="master">
        /// The master effect.
        /// </param>
        /// <param name="bitmap">
        /// The bitmap.
        /// </param>
        /// <param name="progressBegin">
        /// The progress begin.
        /// </param>
        /// <param name="progressEnd">
        /// The progress end.
        /// </param>
        internal Invert(BaseEffect master, System.Windows.Media.Imaging.WriteableBitmap bitmap, int progressBegin, int progressEnd)
            : base(master, bitmap, progressBegin, progressEnd)
        {
        }

        /// <summary>
        /// Executes the effect.
        /// </summary>
        protected override void Execute()
        {
            System.Windows.Media.Imaging.WriteableBitmap bitmap = this.Source;
            int[] pixels = bitmap.Pixels;
            int width = bitmap.PixelWidth;
            int height = bitmap.PixelHeight;
            int progress = 0;
            int index = 0;
            int pixel;
            byte r, g, b;

            for (int y = 0; y < height && !this.Cancelled; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    /* pre-calculate color components */
                    pixel = pixels[index];
                    // Pixels are packed ARGB, and the byte casts keep the low 8 bits of each
                    // shifted value. The alpha byte is dropped here, so the written pixel is
                    // always opaque.
                    r = (byte)(pixel >> 16);
                    g = (byte)(pixel >> 8);
                    b = (byte)pixel;

                    /* invert colors */
                    r = (byte)(255 - r);
                    // Each channel becomes 255 minus itself. Applying the effect twice restores
                    // the colors, though not the original alpha.
                    g = (byte)(255 - g);
                    b = (byte)(255 - b);

                    /* assign inverted colors */
                    pixels[index] = unchecked((int)0xFF000000) | (r << 16) | (g << 8) | b;

                    index++;
                }
                // This is the integer percent of rows, reported only on multiples of 5. The last
                // row gives 100.
                progress = (((y + 1) * 100) / height);
                if (progress % 5 == 0)
                {
                    this.UpdateProgress(progress);
                }
            }
        }
    }
}
