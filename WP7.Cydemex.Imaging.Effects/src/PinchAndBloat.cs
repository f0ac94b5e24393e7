using System;
using System.Windows.Media.Imaging;
using WP7.Cydemex.Imaging;
using WP7.Cydemex.PropertyModel;

namespace WP7.Cydemex.Imaging.Effects
{
    /// <summary>
    /// Distorts a disc about Center whose radius is half the shorter side. A positive Strength
    /// pinches (pulls the content toward the centre), a negative one bloats (pushes it out), and 0
    /// leaves the image as it is.
    /// </summary>
    [EffectCategory(EffectCategory.Distort, true, true)]
    public class PinchAndBloat : BaseEffect
    {
        /// <summary>
        /// The center is relative to the image middle as in ZoomBlur: (0, 0) is the middle and
        /// (-0.5, -0.5) the top-left corner.
        /// </summary>
        public static PointPropertyConfiguration CenterConfiguration
        {
            get { return new PointPropertyConfiguration(new System.Windows.Point(0d, 0d), new System.Windows.Point(-1d, -1d), new System.Windows.Point(1d, 1d)); }
        }

        public static DoublePropertyConfiguration StrengthConfiguration
        {
            get { return new DoublePropertyConfiguration(50, -100, 100); }
        }

        private System.Windows.Point _centerProperty = CenterConfiguration.DefaultValue;

        private double _strengthProperty = StrengthConfiguration.DefaultValue;

        public PinchAndBloat()
        {
        }

        public PinchAndBloat(WriteableBitmap bitmap)
            : base(bitmap)
        {
        }

        internal PinchAndBloat(
            BaseEffect master,
            WriteableBitmap bitmap,
            int progressBegin,
            int progressEnd)
            : base(master, bitmap, progressBegin, progressEnd)
        {
        }

        public System.Windows.Point Center
        {
            get
            {
                return _centerProperty;
            }

            set
            {
                _centerProperty = CenterConfiguration.FixValue(value);
            }
        }

        public double Strength
        {
            get
            {
                return _strengthProperty;
            }

            set
            {
                _strengthProperty = StrengthConfiguration.FixValue(value);
            }
        }

        protected override void Execute()
        {
            WriteableBitmap bitmap = Source;
            int[] pixels = bitmap.Pixels;
            int w = bitmap.PixelWidth;
            int h = bitmap.PixelHeight;

            int progress = 0;
            // Strength 0 leaves the image untouched and reports no progress.
            if (Strength == 0)
                return;

            // Reading from the copy keeps pixels that were already moved from being moved again.
            int[] copy = (int[])pixels.Clone();
            double cx = (Center.X + 0.5) * w;
            double cy = (Center.Y + 0.5) * h;
            double radius = Math.Min(w, h) / 2d;
            double amount = Strength / 100;
            int index = 0;

            for (int y = 0; y < h && !Cancelled; y++)
            {
                double dy = y - cy;

                for (int x = 0; x < w; x++)
                {
                    double dx = x - cx;
                    double d = Math.Sqrt(dx * dx + dy * dy);

                    // Each pixel inside the disc takes the one at its distance scaled by
                    // sin(d/radius * pi/2) ^ -amount: farther out for a pinch, nearer for a bloat,
                    // and the same at the rim, so the disc joins the untouched rest.
                    if (d < radius && d > 0)
                    {
                        double scale = Math.Pow(Math.Sin(Math.PI / 2 * d / radius), -amount);
                        pixels[index] = copy[PixelOps.GetSafePixelPosition(w, h, (int)Math.Round(cx + dx * scale), (int)Math.Round(cy + dy * scale))];
                    }

                    index++;
                }

                progress = (int)((y + 1) * 100 / h);
                if ((progress % 5) == 0)
                    UpdateProgress(progress);
            }
            GCHelper.Collect(copy);
        }
    }
}
