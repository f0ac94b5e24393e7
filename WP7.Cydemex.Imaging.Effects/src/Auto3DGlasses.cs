using System.Windows;
using System.Windows.Media.Imaging;
using WP7.Cydemex.PropertyModel;

namespace WP7.Cydemex.Imaging.Effects
{
    /// <summary>
    /// Represents an effect that applies an RGB distortion similar to a 3D Classic-style anaglyph.
    /// </summary>
    /// <remarks>
    /// To watch you need a seperate red-cyan pair of glasses.
    /// </remarks>
    [EffectCategory(EffectCategory.Artistic)]
    public class Auto3DGlasses : BaseEffect
    {
        /// <summary>
        /// Gets the configuration for the <see cref="Center"/> property.
        /// </summary>
        public static PointPropertyConfiguration CenterConfiguration
        {
            get { return new PointPropertyConfiguration(new Point(0, 0), new Point(-1, -1), new Point(1, 1)); }
        }

        /// <summary>
        /// Gets the configuration for the <see cref="ScaleX"/> property.
        /// </summary>
        /// <remarks>
        /// The minimum is -200, the maximum is 200 with 50 as default.
        /// </remarks>
        public static DoublePropertyConfiguration ScaleXConfiguration
        {
            get { return new DoublePropertyConfiguration(50, -200, 200); }
        }

        /// <summary>
        /// Gets the configuration for the <see cref="ScaleY"/> property.
        /// </summary>
        /// <remarks>
        /// The minimum is -200, the maximum is 200 with 0 as default.
        /// </remarks>
        public static DoublePropertyConfiguration ScaleYConfiguration
        {
            get { return new DoublePropertyConfiguration(0, -200, 200); }
        }

        /// <summary>
        /// Gets the configuration for the <see cref="OffsetX"/> property.
        /// </summary>
        /// <remarks>
        /// The minimum is -100, the maximum is 100 with 0 as default.
        /// </remarks>
        public static DoublePropertyConfiguration OffsetXConfiguration
        {
            get { return new DoublePropertyConfiguration(0, -100, 100); }
        }

        /// <summary>
        /// Gets the configuration for the <see cref="OffsetY"/> property.
        /// </summary>
        /// <remarks>
        /// The minimum is -100, the maximum is 100 with 0 as default.
        /// </remarks>
        public static DoublePropertyConfiguration OffsetYConfiguration
        {
            get { return new DoublePropertyConfiguration(0, -100, 100); }
        }

        /// <summary>
        /// Gets the configuration for the <see cref="Grayscale"/> property.
        /// </summary>
        public static BooleanPropertyConfiguration GrayscaleConfiguration
        {
            get { return new BooleanPropertyConfiguration(true); }
        }

        private double _invScaleX;
        private double _invScaleY;
        private double _calcX;
        private double _calcY;

        private Point _centerProperty = CenterConfiguration.DefaultValue;
        private double _scaleXProperty = ScaleXConfiguration.DefaultValue;
        private double _scaleYProperty = ScaleYConfiguration.DefaultValue;
        private double _offsetXProperty = OffsetXConfiguration.DefaultValue;
        private double _offsetYProperty = OffsetYConfiguration.DefaultValue;
        private bool _grayscaleProperty = GrayscaleConfiguration.DefaultValue;

        /// <summary>
        /// Initializes a new instance of the <see cref="Auto3DGlasses"/> class.
        /// </summary>
        public Auto3DGlasses() { }

        /// <summary>
        /// Initializes a new instance of the <see cref="Auto3DGlasses"/> class.
        /// </summary>
        /// <param name="bitmap">The bitmap.</param>
        public Auto3DGlasses(WriteableBitmap bitmap)
            : base(bitmap) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="Auto3DGlasses"/> class.
        /// </summary>
        internal Auto3DGlasses(BaseEffect master, WriteableBitmap bitmap, int progressBegin, int progressEnd)
            : base(master, bitmap, progressBegin, progressEnd) { }

        /// <summary>
        /// Gets the center point to set.
        /// </summary>
        public Point Center
        {
            get { return _centerProperty; }
            set { _centerProperty = CenterConfiguration.FixValue(value); }
        }

        /// <summary>
        /// Gets or sets the x scale.
        /// </summary>
        public double ScaleX
        {
            get { return _scaleXProperty; }
            set { _scaleXProperty = ScaleXConfiguration.FixValue(value); }
        }

        /// <summary>
        /// Gets or sets the y scale.
        /// </summary>
        public double ScaleY
        {
            get { return _scaleYProperty; }
            set { _scaleYProperty = ScaleYConfiguration.FixValue(value); }
        }

        /// <summary>
        /// Gets or sets the x offset.
        /// </summary>
        public double OffsetX
        {
            get { return _offsetXProperty; }
            set { _offsetXProperty = OffsetXConfiguration.FixValue(value); }
        }

        /// <summary>
        /// Gets or sets the y offset.
        /// </summary>
        public double OffsetY
        {
            get { return _offsetYProperty; }
            set { _offsetYProperty = OffsetYConfiguration.FixValue(value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to use grayscale.
        /// </summary>
        public bool Grayscale
        {
            get { return _grayscaleProperty; }
            set { _grayscaleProperty = GrayscaleConfiguration.FixValue(value); }
        }

        /// <summary>
        /// Turns the UI settings into per-axis constants so that each sample position costs one
        /// multiply and one add.
        /// </summary>
        protected override void Initialize()
        {
            double centerX, centerY, scaleX, scaleY, offsetX, offsetY;
            var center = Center;
            // Center -1..1 maps to -0.5..1.5 of the width or height, so 0 is the middle and the
            // ends lie half an image outside.
            centerX = (center.X + 0.5D) * SourceWidth;
            centerY = (Center.Y + 0.5D) * SourceHeight;
            // ScaleX 50 gives 0.0667, and the full range of ±200 gives ±0.267.
            scaleX = ScaleX / 100.0 / 7.5;
            scaleY = ScaleY / 100.0 / 7.5;
            // Offset 100 shifts by 1/30 of the width; for a 600 px wide image that is 20 px.
            offsetX = OffsetX / 100.0 / 30.0 * SourceWidth;
            offsetY = OffsetY / 100.0 / 30.0 * SourceHeight;

            _invScaleX = 1 - scaleX;
            _invScaleY = 1 - scaleY;
            // With these constants, xx = x + s*(cx - x) + offset. The sample is drawn toward the
            // centre by the fraction s, and a pixel at the centre moves only by the offset.
            _calcX = centerX * scaleX + offsetX;
            _calcY = centerY * scaleY + offsetY;
        }

        protected override void Execute()
        {
            var source = Source;
            // The grayscale pass takes progress 0..30, and this loop reports 30..100.
            if (Grayscale)
            {
                var gs = new Grayscale(this, source, 0, 30);
                source = gs.Apply();
            }

            int[] data = source.Pixels;
            int width = source.PixelWidth;
            int height = source.PixelHeight;
            int percent = 0;
            int index = 0;
            // Shifted red is read from this copy. Reading data would pick up pixels this loop has
            // already rewritten.
            int[] copiedData = (int[])data.Clone();
            int copiedIndex = 0;
            int color, srcColor;
            byte r, g, b, sr;
            double xx, yy;

            for (int y = 0; y < height && !Cancelled; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    // get pixel color
                    color = copiedData[copiedIndex];

                    // break apart color
                    r = (byte)(color >> 16);
                    g = (byte)(color >> 8);
                    b = (byte)(color);

                    // calculate values
                    xx = x * _invScaleX + _calcX;
                    // xx and yy can fall outside the image. The int cast truncates toward zero, so
                    // -0.7 becomes 0.
                    yy = y * _invScaleY + _calcY;

                    // get pixel location
                    var pos = PixelOps.GetSafePixelPosition(width, height, (int)xx, (int)yy);

                    // get new pixel source red
                    srcColor = copiedData[pos];
                    // Only red comes from the shifted sample, while green and blue stay at the
                    // pixel. This produces the red-cyan split.
                    sr = (byte)(srcColor >> 16);

                    // apply mixed colors
                    data[index] = unchecked((int)0xFF000000) | (sr << 16) | (g << 8) | b;
                    ++index;
                    ++copiedIndex;
                }

                // Maps rows onto 30..100. At the last row (y+1)*70/height is 70, giving 100.
                percent = (int)(((y + 1) * 70d) / height + 30);
                if (percent % 5 == 0)
                    UpdateProgress(percent);
            }

            GCHelper.Collect(copiedData);
        }
    }
}
