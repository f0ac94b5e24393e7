/*
 * Converts the bitmap to gray in place: each pixel's red, green and blue are replaced by one
 * weighted average, and alpha is set to fully opaque.
 */
using System.Windows.Media.Imaging;

namespace WP7.Cydemex.Imaging.Effects
{
    [EffectCategory(EffectCategory.Color, false, true)]
    public class Grayscale : BaseEffect
    {
        public Grayscale()
        {
        }

        public Grayscale(WriteableBitmap bitmap)
            : base(bitmap)
        {
        }

        internal Grayscale(
            BaseEffect master,
            WriteableBitmap bitmap,
            int progressBegin,
            int progressEnd)
            : base(master, bitmap, progressBegin, progressEnd)
        {
        }

        protected override void Execute()
        {
            WriteableBitmap wb = Source;
            int[] pixels = wb.Pixels;
            int w = wb.PixelWidth;
            int h = wb.PixelHeight;
            int progress = 0;
            int i = 0;
            for (int y = 0; y < h && !Cancelled; y++)
            {
                for (int x = 0; x < w; x++)
                {
                    int color = pixels[i];
                    byte r = (byte)(color >> 16);
                    byte g = (byte)(color >>  8);
                    byte b = (byte)(color);
                    // The three weights add up to 1024, so the shift by 10 divides by 1024 and
                    // keeps the result within 0..255; white (255, 255, 255) stays 255.
                    byte avg = (byte)((b*117 + g*601 + r*306) >> 10);
                    r = avg;
                    g = avg;
                    b = avg;
                    // Alpha is rebuilt as 0xFF rather than copied from the source, so any
                    // transparency in the input is lost.
                    pixels[i] = unchecked((int)0xFF000000) | (r << 16) | (g << 8) | (b);
                    i++;
                }
                progress = (y + 1) * 100 / h;
                if ((progress % 5) == 0)
                    UpdateProgress(progress);
            }
        }
    }
}
