/*
 * Scatters pixels so the image looks grainy and dissolved. Each output pixel is replaced by a
 * source pixel taken from a random offset around it. Execute reads only from a snapshot of the
 * original pixels and writes into the bitmap in place. The offsets come from a Random seeded with
 * Seed, so the same Seed, Intensity and image size repeat the same result.
 */
using System;
using System.Windows.Media.Imaging;
using WP7.Cydemex.Imaging;
using WP7.Cydemex.PropertyModel;

namespace WP7.Cydemex.Imaging.Effects
{
    [EffectCategory(EffectCategory.Distort, true, true)]
    public class Diffuse : BaseEffect     
    {
        public static DoublePropertyConfiguration IntensityConfiguration
        {
            get { return new DoublePropertyConfiguration(5, 0, 50); }
        }

        private double _intensityProperty = IntensityConfiguration.DefaultValue;

        public static Int32PropertyConfiguration SeedConfiguration
        {
            get { return new Int32PropertyConfiguration(0); }
        }

        private int _seedProperty = SeedConfiguration.DefaultValue;
        
        public Diffuse()
        {
        }

        public Diffuse(WriteableBitmap bitmap)
            : base(bitmap)
        {
        }

        internal Diffuse(
            BaseEffect master,
            WriteableBitmap bitmap,
            int progressBegin,
            int progressEnd)
            : base(master, bitmap, progressBegin, progressEnd)
        {
        }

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

        public int Seed
        {
            get
            {
                return _seedProperty;
            }

            set
            {
                _seedProperty = SeedConfiguration.FixValue(value);
            }
        }

        protected override void Execute()
        {
            WriteableBitmap wb = Source;
            int[] pixels = wb.Pixels;
            int w = wb.PixelWidth;
            int h = wb.PixelHeight;

            int progress = 0;
            // Zero intensity leaves the bitmap untouched and sends no progress reports.
            if (Intensity == 0)
                return;

            // Sampling has to come from this untouched snapshot, because pixels is overwritten as
            // the loop runs and would hand back values already moved earlier in the same pass.
            int[] copy = (int[])pixels.Clone();
            int i = 0;
            int pos;
            int offsetY, offsetX;

            double amount = Intensity / 100;
            // Example: a 400x200 image at Intensity 5 gives 200 * 0.05 / 2 = 5, so each axis
            // offset runs from -5 to 4, since Random.Next excludes its upper bound.
            int maxOffset = MathHelper.Round(Math.Min(w, h) * amount / 2);
            Random r = new Random(Seed);

            for (int y = 0; y < h && !Cancelled; y++)
            {
                for (int x = 0; x < w; x++)
                {
                    offsetX = r.Next(-maxOffset, maxOffset);
                    offsetY = r.Next(-maxOffset, maxOffset);
                    pos = PixelOps.GetSafePixelPosition(w, h, x + offsetX, y + offsetY);
                    pixels[i] = copy[pos];
                    i++;
                }

                // Only multiples of 5 reach UpdateProgress; with h = 300, rows 14 and 15 both give
                // 5, so the same value can be reported more than once.
                progress = (y + 1) * 100 / h;
                if ((progress % 5) == 0)
                    UpdateProgress(progress);
            }
            GCHelper.Collect(copy);
        }
    }
}
