using System;
using System.Linq;
using System.Windows;
using System.Windows.Media.Imaging;
using WP7.Cydemex.PropertyModel;

namespace WP7.Cydemex.Imaging.Effects
{
    /// <summary>
    /// Represents an effect that looks black-and-white like CowBoy/slapstick movies and TV shows such as Manhunt.
    /// </summary>
    [EffectCategory(EffectCategory.Others)]
    public class SilentMovie : BaseEffect
    {
        /// <summary>
        /// Gets the configuration for the <see cref="Contrast"/> property.
        /// </summary>
        /// <remarks>
        /// The range is from -100 to 100 with a default of 20.
        /// </remarks>
        public static DoublePropertyConfiguration ContrastConfiguration
        {
            get { return new DoublePropertyConfiguration(20, -100, 100); }
        }

        /// <summary>
        /// Gets the configuration for the <see cref="NoiseIntensity"/> property.
        /// </summary>
        /// <remarks>
        /// The range is from 0 to 100 with a default of 20.
        /// </remarks>
        public static DoublePropertyConfiguration NoiseIntensityConfiguration
        {
            get { return new DoublePropertyConfiguration(20, 0, 100); }
        }

        /// <summary>
        /// Gets the configuration for the <see cref="Seed"/> property.
        /// </summary>
        public static Int32PropertyConfiguration SeedConfiguration
        {
            get { return new Int32PropertyConfiguration(0); }
        }

        private byte[] _lut;
        private int _noiseIntensity;
        private double _centerX;
        private double _centerY;
        private double _scaleX;
        private double _scaleY;
        private double _radius;
        private double _maxRadius;
        private double _smoothness;

        private double _contrastProperty = ContrastConfiguration.DefaultValue;
        private double _noiseIntensityProperty = NoiseIntensityConfiguration.DefaultValue;
        private int _seedProperty = SeedConfiguration.DefaultValue;

        /// <summary>
        /// Initializes a new instance of the <see cref="SilentMovie"/> class.
        /// </summary>
        public SilentMovie() { }

        /// <summary>
        /// Initializes a new instance of the <see cref="SilentMovie"/> class.
        /// </summary>
        /// <param name="bitmap">The bitmap.</param>
        public SilentMovie(WriteableBitmap bitmap)
            : base(bitmap) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="SilentMovie"/> class.
        /// </summary>
        internal SilentMovie(BaseEffect master, WriteableBitmap bitmap, int progressBegin, int progressEnd)
            : base(master, bitmap, progressBegin, progressEnd) { }

        /// <summary>
        /// Gets or sets the contrast.
        /// </summary>
        public double Contrast
        {
            get { return _contrastProperty; }
            set { _contrastProperty = ContrastConfiguration.FixValue(value); }
        }

        /// <summary>
        /// Gets or sets the noise intensity.
        /// </summary>
        public double NoiseIntensity
        {
            get { return _noiseIntensityProperty; }
            set { _noiseIntensityProperty = NoiseIntensityConfiguration.FixValue(value); }
        }

        /// <summary>
        /// Gets or sets the seed for the random generator.
        /// </summary>
        public int Seed
        {
            get { return _seedProperty; }
            set { _seedProperty = SeedConfiguration.FixValue(value); }
        }

        /// <summary>
        /// Sets up the vignette geometry and the contrast table that Execute uses.
        /// </summary>
        protected override void Initialize()
        {
            // Only the shorter axis is stretched. For a 400x200 image, scaleY is 2, so the top
            // edge (100 px away) counts as 200, the same as the side edge, and the falloff matches
            // the image's aspect.
            _scaleX = Math.Max(SourceHeight / (double)SourceWidth, 1);
            _scaleY = Math.Max(SourceWidth / (double)SourceHeight, 1);
            _centerX = 0.5 * SourceWidth;
            _centerY = 0.5 * SourceHeight;
            _maxRadius = Math.Max(SourceWidth, SourceHeight);
            // Darkening starts past 0.35 of the longer side and reaches full black at 0.7 (radius
            // plus smoothness times maxRadius).
            _radius = 0.35 * _maxRadius;
            _smoothness = 0.35;

            var c = Contrast / 100D;
            _lut = new byte[256];

            for (int i = 0; i < 256; i++)
            {
                // c is -1..1, so the slope around 127 runs from 0.75 to 1.25.
                var color = (i - 127) * (c / 4 + 1) + 127;
                // The square root lifts the midtones. The input is clamped to 0..1 first, so Pow
                // never gets a negative base.
                var val = 255 * Math.Pow(MathHelper.Clamp((color - c / 8) / 255, 0, 1), 0.5);
                _lut[i] = MathHelper.ClampToByte(val);
            }

            // The amplitude is 0..127. Random.Next excludes its upper bound, so grain spans
            // -n..n-1, and 0 adds no grain.
            _noiseIntensity = (int)(NoiseIntensity / 100 * 127);
        }

        protected override void Execute()
        {
            var writeableBitmap = Source;

            int[] data = writeableBitmap.Pixels;
            int width = writeableBitmap.PixelWidth;
            int height = writeableBitmap.PixelHeight;
            int percent = 0;
            int index = 0;
            int color;
            byte r, g, b, bw;
            double xx, yy, d, nd;
            // A fixed seed makes the grain repeat for the same image size and Seed.
            Random random = new Random(Seed);

            for (int y = 0; y < height && !Cancelled; y++)
            {
                yy = (_centerY - y) * _scaleY;

                for (int x = 0; x < width; x++)
                {
                    // get pixel color
                    color = data[index];

                    // break apart color
                    r = (byte)(color >> 16);
                    g = (byte)(color >> 8);
                    b = (byte)(color);

                    // using grayscale
                    bw = MathHelper.ClampToByte(_lut[(byte)((b * 117 + g * 601 + r * 306) >> 10)] + random.Next(-_noiseIntensity, _noiseIntensity));

                    xx = (_centerX - x) * _scaleX;
                    d = MathHelper.Distance(xx, yy);
                    if (d > _radius)
                    {
                        // nd is 0 at the radius and reaches 1 at 0.35 * maxRadius beyond it, where
                        // Lerp gives black.
                        nd = MathHelper.Clamp((d - _radius) / _maxRadius / _smoothness, 0, 1);
                        bw = (byte)MathHelper.Lerp(bw, 0, nd);
                    }
                    
                    // final color
                    r = bw;
                    g = bw;
                    b = bw;

                    data[index] = unchecked((int)0xFF000000) | (r << 16) | (g << 8) | b;
                    ++index;
                }

                percent = (int)(((y + 1) * 100d) / height);
                if (percent % 5 == 0)
                    UpdateProgress(percent);
            }
        }
    }
}
