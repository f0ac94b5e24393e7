/*
 * Fades pixels outside a radius around a chosen centre toward a fixed colour. Initialize turns the
 * properties into pixel-space values (centre, radius, fade fraction, per-axis scales and colour
 * channels) and stores them in fields. Execute measures each pixel's scaled distance from the
 * centre and, beyond the radius, moves each channel toward the colour by an amount that grows with
 * that distance. Pixels are rewritten in place, row by row, until the loop finishes or Cancelled
 * is set.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using WP7.Cydemex.Imaging;
using WP7.Cydemex.PropertyModel;

namespace WP7.Cydemex.Imaging.Effects
{
    /// <summary>
    /// Vignette effect.
    /// </summary>
    [EffectCategory(EffectCategory.Stylize, true, true)]
    public class Vignette : BaseEffect
    {
        #region Parameter Configurations

        /// <summary>
        /// The centre is relative: (0, 0) is the middle of the image, and each coordinate ranges
        /// from −1 to 1.
        /// </summary>
        public static PointPropertyConfiguration CenterConfiguration
        {
            get { return new PointPropertyConfiguration(new Point(0, 0), new Point(-1, -1), new Point(1, 1)); }
        }

        public static DoublePropertyConfiguration RadiusConfiguration
        {
            get { return new DoublePropertyConfiguration(50, 0, 100); }
        }

        public static DoublePropertyConfiguration SmoothnessConfiguration
        {
            get { return new DoublePropertyConfiguration(50, 0, 100); }
        }

        public static ColorPropertyConfiguration ColorConfiguration
        {
            get { return new ColorPropertyConfiguration(Color.FromArgb(255, 0, 0, 0)); }
        }

        public static BooleanPropertyConfiguration IsProportionalConfiguration
        {
            get { return new BooleanPropertyConfiguration(true); }
        }

        #endregion

        #region Properties

        private Point _centerProperty = CenterConfiguration.DefaultValue;
        public Point Center
        {
            get { return _centerProperty; }
            set { _centerProperty = CenterConfiguration.FixValue(value); }
        }

        private double _radiusProperty = RadiusConfiguration.DefaultValue;
        public double Radius
        {
            get { return _radiusProperty; }
            set { _radiusProperty = RadiusConfiguration.FixValue(value); }
        }

        private double _smoothnessProperty = SmoothnessConfiguration.DefaultValue;
        public double Smoothness
        {
            get { return _smoothnessProperty; }
            set { _smoothnessProperty = SmoothnessConfiguration.FixValue(value); }
        }

        private Color _colorProperty = ColorConfiguration.DefaultValue;
        public Color Color
        {
            get { return _colorProperty; }
            set { _colorProperty = ColorConfiguration.FixValue(value); }
        }

        private bool _isProportionalProperty = IsProportionalConfiguration.DefaultValue;
        public bool IsProportional
        {
            get { return _isProportionalProperty; }
            set { _isProportionalProperty = IsProportionalConfiguration.FixValue(value); }
        }

        #endregion

        #region Initialization

        public Vignette()
            : base()
        {
        }

        public Vignette(WriteableBitmap bitmap)
            : base(bitmap)
        {
        }

        internal Vignette(BaseEffect master, WriteableBitmap bitmap, int progressBegin, int progressEnd)
            : base(master, bitmap, progressBegin, progressEnd)
        {

        }

        private byte _colorA;

        private byte _colorR;

        private byte _colorG;

        private byte _colorB;

        private double _centerX;

        private double _centerY;

        /// <summary>
        /// Multipliers on the x and y distances; each is at least 1.
        /// </summary>
        private double _scaleX;

        private double _scaleY;

        private double _radius;

        /// <summary>
        /// The longest image side, used both to scale Radius and to normalise the fade distance.
        /// </summary>
        private double _maxRadius;

        private double _smoothness;

        protected override void Initialize()
        {
            if (IsProportional)
            {
                // For a 400×200 image, scaleX = max(0.5, 1) = 1 and scaleY = max(2, 1) = 2, so
                // vertical offsets count double in the distance; a square image gives 1 and 1.
                _scaleX = Math.Max((double)SourceHeight / SourceWidth, 1);
                _scaleY = Math.Max((double)SourceWidth / SourceHeight, 1);
            }
            else
            {
                _scaleX = 1;
                _scaleY = 1;
            }
            _colorA = Color.A;
            _colorR = Color.R;
            _colorG = Color.G;
            _colorB = Color.B;
            // Maps −1…1 to −0.5…1.5 of the width or height, so 0 is the middle and ±1 lies half an
            // image beyond either edge; at a width of 400, X = 0 gives 200 and X = 1 gives 600.
            _centerX = (Center.X + 0.5) * SourceWidth;
            _centerY = (Center.Y + 0.5) * SourceHeight;
            _maxRadius = Math.Max(SourceWidth, SourceHeight);
            // Radius is a percentage of the longest side: 50 on a 400×200 image gives 200 pixels.
            _radius = Radius / 100.0 * _maxRadius;
            _smoothness = Smoothness / 100.0;
        }

        protected override void Execute()
        {
            WriteableBitmap source = Source;
            int[] sourcePixels = source.Pixels;
            int sourceWidth = source.PixelWidth;
            int sourceHeight = source.PixelHeight;

            int pixelPosition = 0;

            int pixel;
            byte sourceR, sourceG, sourceB;
            double deltaX, deltaY, distance, delta;
            for (int y = 0; y < sourceHeight && !Cancelled; y++)
            {
                // The y part depends only on the row, so it is computed once per row rather than
                // per pixel.
                deltaY = (_centerY - y) * _scaleY;
                for (int x = 0; x < sourceWidth; x++)
                {
                    pixel = sourcePixels[pixelPosition];
                    sourceR = (byte)(pixel >> 16);
                    sourceG = (byte)(pixel >> 8);
                    sourceB = (byte)pixel;

                    deltaX = (_centerX - x) * _scaleX;
                    distance = MathHelper.Distance(deltaX, deltaY);
                    if (distance > _radius)
                    {
                        // The fade fraction grows with the distance past the radius, measured in
                        // units of _maxRadius × _smoothness. On a 400×200 image with radius 200
                        // and smoothness 0.5, a pixel at distance 300 gets (100 / 400) / 0.5 =
                        // 0.5. With Smoothness 0, the positive numerator divided by zero gives
                        // positive infinity in double arithmetic rather than an exception.
                        delta = MathHelper.Clamp((distance - _radius) / _maxRadius / _smoothness, 0, 1);
                        sourceR = (byte)MathHelper.Lerp(sourceR, _colorR, delta);
                        sourceG = (byte)MathHelper.Lerp(sourceG, _colorG, delta);
                        sourceB = (byte)MathHelper.Lerp(sourceB, _colorB, delta);
                    }

                    // write back to the bitmap
                    sourcePixels[pixelPosition] = PixelOps.GetPixelInt(sourceR, sourceG, sourceB);

                    pixelPosition++;
                }

                // Progress is 0–100 and is reported only on multiples of 5.
                int overallProgress = (int)((y + 1) * 100 / (double)sourceHeight);
                if (overallProgress % 5 == 0)
                {
                    UpdateProgress(overallProgress);
                }
            }
        }

        #endregion
    }
}
