/*
 * Tints the image with a rainbow. Execute renders a diagonal six-stop gradient the size of the
 * image through a Canvas, shifts its hue by Hue with the Hsl effect, and keeps the resulting
 * pixels. Each source channel is then combined with the matching gradient channel through the
 * soft-light table that Initialize builds. Progress jumps to 70 once the gradient is ready, and
 * the pixel loop fills the band from 70 to 100.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using WP7.Cydemex.Imaging;
using WP7.Cydemex.PropertyModel;

namespace WP7.Cydemex.Imaging.Effects
{
    // Inside the namespace, so that it wins over WP7.Cydemex.Imaging.GradientStop.
    using GradientStop = System.Windows.Media.GradientStop;

    [EffectCategory(EffectCategory.Distort, true, true)]
    public class Rainbow : BaseEffect
    {
        /// <summary>
        /// A 256x256 lookup indexed [image channel, gradient channel] whose entry is the blended
        /// channel value.
        /// </summary>
        private byte[,] _blendMode;

        public static DoublePropertyConfiguration HueConfiguration
        {
            get { return new DoublePropertyConfiguration(0, -180, 180); }
        }

        private double _hueProperty = HueConfiguration.DefaultValue;

        public Rainbow()
        {
        }

        public Rainbow(WriteableBitmap bitmap)
            : base(bitmap)
        {
        }

        internal Rainbow(
            BaseEffect master,
            WriteableBitmap bitmap,
            int progressBegin,
            int progressEnd)
            : base(master, bitmap, progressBegin, progressEnd)
        {
        }

        public double Hue
        {
            get
            {
                return _hueProperty;
            }

            set
            {
                _hueProperty = HueConfiguration.FixValue(value);
            }
        }

        protected override void Initialize()
        {
            _blendMode = BlendHelper.CreateSoftLightBlendMode(1);
        }

        protected override void Execute()
        {
            WriteableBitmap bitmap = Source;
            int[] dst = bitmap.Pixels;
            int w = bitmap.PixelWidth;
            int h = bitmap.PixelHeight;

            int progress = 0;
            int[] gradient = null;
            // получаем радужный градиент
            CrossThreadContext(() =>
                {
                    // gradient is assigned inside this callback and read after it, so the loop
                    // below relies on CrossThreadContext having run the callback to completion
                    // before it returns.
                    Canvas canvas = new Canvas();
                    // The canvas is w by h so the rendered gradient has one pixel per source
                    // pixel, and gradient[i] lines up with dst[i] in the loop.
                    canvas.Width = w;
                    canvas.Height = h;
                    canvas.Background = GetRainbowGradient();
                    WriteableBitmap rainbow = new WriteableBitmap(canvas, null);
                    Hsl hsl = new Hsl(rainbow);
                    hsl.Hue = Hue;
                    rainbow = hsl.Apply();
                    // The pixel array is cloned before the bitmaps are handed to GCHelper.Collect,
                    // so gradient no longer depends on them afterwards.
                    gradient = (int[])rainbow.Pixels.Clone();
                    GCHelper.Collect(rainbow, canvas, hsl.Source, hsl);
                });
            UpdateProgress(70);

            int i = 0;
            for (int y = 0; y < h && !Cancelled; y++)
            {
                for (int x = 0; x < w; x++)
                {
                    int color = dst[i];
                    byte r = (byte)(color >> 16);
                    byte g = (byte)(color >>  8);
                    byte b = (byte)(color);

                    int gradientColor = gradient[i];
                    byte gradientR = (byte)(gradientColor >> 16);
                    byte gradientG = (byte)(gradientColor >> 8);
                    byte gradientB = (byte)(gradientColor);

                    // Each output channel depends only on the same channel of the source and of
                    // the gradient, looked up in the table with the source value first.
                    r = _blendMode[r, gradientR];
                    g = _blendMode[g, gradientG];
                    b = _blendMode[b, gradientB];

                    dst[i] = unchecked((int)0xFF000000) | (r << 16) | (g << 8) | (b);
                    i++;
                }

                // Example: with h = 300, row 49 gives 50 * 30 / 300 + 70 = 75, which gets
                // reported.
                progress = (int)((y + 1) * 30 / h + 70);
                if ((progress % 5) == 0)
                    UpdateProgress(progress);
            }
            GCHelper.Collect(gradient);
        }

        private LinearGradientBrush GetRainbowGradient()
        {
            LinearGradientBrush gradient = new LinearGradientBrush();
            // The start and end points are in the brush's default relative coordinates. Offset 0
            // (red) therefore sits at the bottom-right corner and offset 1 at the top-left, with
            // the colours changing along that diagonal.
            gradient.StartPoint = new Point(1, 1);
            gradient.EndPoint = new Point(0, 0);
            gradient.GradientStops.Add(new GradientStop { Color = new Color { A = 255, R = 255, G = 0, B = 0 }, Offset = 0.0 });
            gradient.GradientStops.Add(new GradientStop { Color = new Color { A = 255, R = 255, G = 252, B = 0 }, Offset = 0.21 });
            gradient.GradientStops.Add(new GradientStop { Color = new Color { A = 255, R = 1, G = 180, B = 57 }, Offset = 0.43 });
            gradient.GradientStops.Add(new GradientStop { Color = new Color { A = 255, R = 0, G = 234, B = 255 }, Offset = 0.63 });
            gradient.GradientStops.Add(new GradientStop { Color = new Color { A = 255, R = 0, G = 3, B = 144 }, Offset = 0.83 });
            gradient.GradientStops.Add(new GradientStop { Color = new Color { A = 255, R = 255, G = 0, B = 198 }, Offset = 1.0 });
            return gradient;
        }
    }
}
