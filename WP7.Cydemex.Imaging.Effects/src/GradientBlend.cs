/*
 * Desaturates the image, then soft-light blends it with a diagonal two-colour gradient of the same
 * size, writing the result back into the source pixel array. Initialize prepares the blend table.
 * Execute first renders the gradient on the UI thread and copies its pixels, then runs an Hsl
 * stage covering progress 0 to 70. Finally it combines each pixel with the gradient pixel at the
 * same index, reporting progress 70 to 100. The gradient copy has to exist before the blend loop,
 * because that loop reads it for every pixel.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using WP7.Cydemex.PropertyModel;

namespace WP7.Cydemex.Imaging.Effects
{
    // Inside the namespace, so that it wins over WP7.Cydemex.Imaging.GradientStop.
    using GradientStop = System.Windows.Media.GradientStop;

    /// <summary>
    /// Lowers saturation with Hsl, then soft-light blends the result with a diagonal gradient
    /// between Color1 and Color2.
    /// </summary>
    [EffectCategory(EffectCategory.Enhancement, true)]
    public class GradientBlend : BaseEffect
    {
        #region private fields

        /// <summary>
        /// Lookup table indexed [image channel, gradient channel] that gives the blended channel.
        /// Initialize fills it, and Execute reads it for all three channels.
        /// </summary>
        private byte[,] _blendMode;

        #endregion

        #region properties configurations

        public static ColorPropertyConfiguration Color1Configuration
        {
            get { return new ColorPropertyConfiguration(Color.FromArgb(0xFF, 0xF1, 0x08, 0xEE)); }
        }

        public static ColorPropertyConfiguration Color2Configuration
        {
            get { return new ColorPropertyConfiguration(Color.FromArgb(0xFF, 0xDD, 0xF0, 0x0A)); }
        }

        public static DoublePropertyConfiguration SaturationConfiguration
        {
            get { return new DoublePropertyConfiguration(50,0,100); }
        }

        #endregion

        #region properties storage

        private Color _color1Property = Color1Configuration.DefaultValue;

        private Color _color2Property = Color2Configuration.DefaultValue;

        private double _saturationProperty = SaturationConfiguration.DefaultValue;
        
        #endregion

        #region properties access

        public Color Color1
        {
            get { return _color1Property; }
            set { _color1Property = Color1Configuration.FixValue(value); }
        }

        public Color Color2
        {
            get { return _color2Property; }
            set { _color2Property = Color2Configuration.FixValue(value); }
        }

        public double Saturation
        {
            get { return _saturationProperty; }
            set { _saturationProperty = SaturationConfiguration.FixValue(value); }
        }
        
        #endregion

        #region constructors

        public GradientBlend()
        {
        }

        public GradientBlend(WriteableBitmap bitmap)
            : base(bitmap)
        {
        }

        internal GradientBlend(BaseEffect master, WriteableBitmap bitmap, int progressBegin, int progressEnd)
            : base(master, bitmap, progressBegin, progressEnd)
        {
        }

        #endregion

        #region effect impl

        protected override void Initialize()
        {
            // Built once per run, so each channel of each pixel costs one table lookup instead of
            // soft-light arithmetic.
            _blendMode = BlendHelper.CreateSoftLightBlendMode(1.0);
        }

        protected override void Execute()
        {
            WriteableBitmap bitmap = Source;
            int[] pixels = bitmap.Pixels;
            int width = bitmap.PixelWidth;
            int height = bitmap.PixelHeight;
            int progress = 0;
            int[] gradient = null;

            // Canvas rendering has to happen on the UI thread. The blend loop below reads
            // gradient, so the gradient has to be filled here before that loop runs.
            base.CrossThreadContext(() =>
            {
                //create new render
                Canvas canvas = new Canvas();
                // The canvas is sized to the source, so the gradient spans the same width and
                // height as the image it is blended with.
                canvas.Width = width;
                canvas.Height = height;
                canvas.Background = GetGradient();

                //fill temporary bitmap with the rendered canvas 
                WriteableBitmap temp = new WriteableBitmap(canvas,null);
                // The pixel array is cloned so the gradient data outlives temp and canvas, which
                // are handed to GCHelper.Collect straight after.
                gradient = (int[])temp.Pixels.Clone();
                GCHelper.Collect(temp, canvas);
            });

            //apply saturation
            var sat = new Hsl(this, bitmap, 0, 70);
            // Shifts the 0..100 range to -100..0, so Hsl only ever receives values from -100 to 0.
            // The default 50 passes -50, and 0 passes -100.
            sat.Saturation = Saturation - 100;
            sat.Apply();
            GCHelper.Collect(sat.Source,sat);

            //apply the gradient
            int index = 0;
            for (int y = 0; y < height && !Cancelled; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    //get pixel componentes
                    int pixel = pixels[index];
                    // The shifts and byte casts keep the low 8 bits, so 0xFF336699 gives r1 0x33,
                    // g1 0x66 and b1 0x99. Alpha is dropped.
                    byte r1 = (byte)(pixel >> 16);
                    byte g1 = (byte)(pixel >> 8);
                    byte b1 = (byte)pixel;

                    //get gradient pixel
                    int gradientPixel = gradient[index];
                    byte r2 = (byte)(gradientPixel >> 16);
                    byte g2 = (byte)(gradientPixel >> 8);
                    byte b2 = (byte)gradientPixel;

                    //apply blend
                    r1 = _blendMode[r1,r2];
                    g1 = _blendMode[g1, g2];
                    b1 = _blendMode[b1, b2];

                    //write result back
                    pixels[index] = unchecked((int)0xFF000000 | (r1 << 16) | (g1 << 8) | (b1));
                    // One index walks both arrays, since both hold width by height pixels in row
                    // order.
                    index++;
                }

                // Rows map onto progress 70..100, after the Hsl stage.
                progress = (int)((y + 1) * 30.0 / height + 70);
                if (progress % 5 == 0) UpdateProgress(progress);
            }

            // The gradient array is released once every row is blended or the run is cancelled.
            GCHelper.Collect(gradient);
        }

        #endregion

        #region private blender helper

        private LinearGradientBrush GetGradient()
        {
            LinearGradientBrush lgb = new LinearGradientBrush();
            // Relative coordinates: Color1 sits at the bottom-right corner and Color2 at the
            // top-left.
            lgb.StartPoint = new Point(1, 1);
            lgb.EndPoint = new Point(0, 0);
            // Offset 0 sits at StartPoint and offset 1 at EndPoint, so a pixel halfway along the
            // diagonal gets an even mix of the two colours.
            lgb.GradientStops.Add(new GradientStop() { Color = Color1, Offset = 0 });
            lgb.GradientStops.Add(new GradientStop() { Color = Color2, Offset = 1 });
            return lgb;
        }

        #endregion

    }
}
