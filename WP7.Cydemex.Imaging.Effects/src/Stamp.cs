using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using WP7.Cydemex.PropertyModel;

namespace WP7.Cydemex.Imaging.Effects
{
    /// <summary>
    /// Represents an effect that turns the image into a two-colored stamp.
    /// </summary>
    [EffectCategory(EffectCategory.Others)]
    public class Stamp : BaseEffect
    {
        /// <summary>
        /// Gets the configuration for the <see cref="ForegroundColor"/> property.
        /// </summary>
        public static ColorPropertyConfiguration ForegroundColorConfiguration
        {
            get { return new ColorPropertyConfiguration(Color.FromArgb(0xFF, 0x00, 0x00, 0x00)); }
        }

        /// <summary>
        /// Gets the configuration for the <see cref="BackgroundColor"/> property.
        /// </summary>
        public static ColorPropertyConfiguration BackgroundColorConfiguration
        {
            get { return new ColorPropertyConfiguration(Color.FromArgb(0xFF, 0xFF, 0xFF, 0xFF)); }
        }

        /// <summary>
        /// Gets the configuration for the <see cref="Threshold"/> property.
        /// </summary>
        public static DoublePropertyConfiguration ThresholdConfiguration
        {
            get { return new DoublePropertyConfiguration(50, 0, 100); }
        }

        /// <summary>
        /// Gets the configuration for the <see cref="Smoothness"/> property.
        /// </summary>
        /// <remarks>
        /// The range is from 0 to 8 with a default of 3.
        /// </remarks>
        public static DoublePropertyConfiguration SmoothnessConfiguration
        {
            get { return new DoublePropertyConfiguration(3, 0, 8); }
        }

        private int _foreground;
        private int _background;
        private double _smoothness;
        private double _threshold;

        private Color _foregroundColorProperty = ForegroundColorConfiguration.DefaultValue;
        private Color _backgroundColorProperty = BackgroundColorConfiguration.DefaultValue;
        private double _thresholdProperty = ThresholdConfiguration.DefaultValue;
        private double _smoothnessProperty = SmoothnessConfiguration.DefaultValue;

        /// <summary>
        /// Initializes a new instance of the <see cref="Stamp"/> class.
        /// </summary>
        public Stamp() { }

        /// <summary>
        /// Initializes a new instance of the <see cref="Stamp"/> class.
        /// </summary>
        /// <param name="bitmap">The bitmap.</param>
        public Stamp(WriteableBitmap bitmap)
            : base(bitmap) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="Stamp"/> class.
        /// </summary>
        internal Stamp(BaseEffect master, WriteableBitmap bitmap, int progressBegin, int progressEnd)
            : base(master, bitmap, progressBegin, progressEnd) { }

        /// <summary>
        /// Gets or sets the foreground color.
        /// </summary>
        public Color ForegroundColor
        {
            get { return _foregroundColorProperty; }
            set { _foregroundColorProperty = ForegroundColorConfiguration.FixValue(value); }
        }

        /// <summary>
        /// Gets or sets the background color.
        /// </summary>
        public Color BackgroundColor
        {
            get { return _backgroundColorProperty; }
            set { _backgroundColorProperty = BackgroundColorConfiguration.FixValue(value); }
        }

        /// <summary>
        /// Gets or sets the threshold.
        /// </summary>
        public double Threshold
        {
            get { return _thresholdProperty; }
            set { _thresholdProperty = ThresholdConfiguration.FixValue(value); }
        }

        /// <summary>
        /// Gets or sets the smoothness.
        /// </summary>
        public double Smoothness
        {
            get { return _smoothnessProperty; }
            set { _smoothnessProperty = SmoothnessConfiguration.FixValue(value); }
        }

        /// <summary>
        /// Threshold 0..100 becomes 0..1 to match the gray level, which is scaled to 0..1.
        /// </summary>
        protected override void Initialize()
        {
            _smoothness = Smoothness;
            _threshold = Threshold / 100D;
            _foreground = ForegroundColor.ToInt32();
            _background = BackgroundColor.ToInt32();
        }

        protected override void Execute()
        {
            var writeableBitmap = Source;

            int[] data = writeableBitmap.Pixels;
            int width = writeableBitmap.PixelWidth;
            int height = writeableBitmap.PixelHeight;
            int percent = 0;
            int index = 0;

            // Progress goes 1 for the start, 1..80 for the blur, and 80..100 for the threshold
            // loop.
            UpdateProgress(1);
            // data was taken before the blur, and the result of Apply is not used. The loop sees
            // blurred values only if the blur writes into this same bitmap's array.
            var blur = new GaussianBlur(this, writeableBitmap, 1, 80);
            // Smoothness 0..8 is rounded to a whole radius.
            blur.Radius = MathHelper.Round(_smoothness);
            blur.Apply();

            int color;
            byte r, g, b;
            double gray;

            for (int y = 0; y < height && !Cancelled; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    // get pixel color
                    color = data[index];

                    // break apart color
                    r = (byte)(color >> 16);
                    g = (byte)(color >> 8);
                    b = (byte)(color);

                    // convert to grayscale
                    gray = (0.114D * b +
                            0.587D * g +
                            0.299D * r) / 255D;

                    // The luma weights sum to 1, so gray is 0..1. The test is strict: a gray level
                    // equal to the threshold gets the foreground. Threshold 0 leaves only pure
                    // black as foreground, and threshold 100 makes every pixel foreground. Alpha
                    // comes from the configured colours.
                    data[index] = gray > _threshold ? _background : _foreground;
                    ++index;
                }

                // Maps rows onto 80..100, following the blur's 1..80.
                percent = (int)(((y + 1) * 20d) / height + 80);
                if (percent % 5 == 0)
                    UpdateProgress(percent);
            }
        }
    }
}
