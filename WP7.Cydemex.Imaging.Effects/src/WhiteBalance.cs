using System;
using System.Linq;
using System.Windows;
using System.Windows.Media.Imaging;
using WP7.Cydemex.PropertyModel;

namespace WP7.Cydemex.Imaging.Effects
{
    /// <summary>
    /// Represents an effect that balances the white on the picture.
    /// </summary>
    [EffectCategory(EffectCategory.Basic)]
    public class WhiteBalance : BaseEffect
    {
        /// <summary>
        /// Gets the configuration for the temperature.
        /// </summary>
        public static DoublePropertyConfiguration TemperatureConfiguration
        {
            get { return new DoublePropertyConfiguration(7000, 1750, 12000); }
        }

        /// <summary>
        /// Gets the configuration for the saturation.
        /// </summary>
        public static DoublePropertyConfiguration SaturationConfiguration
        {
            get { return new DoublePropertyConfiguration(100, 0, 200); }
        }

        /// <summary>
        /// Gets the configuration for the gamma.
        /// </summary>
        public static DoublePropertyConfiguration GammaConfiguration
        {
            get { return new DoublePropertyConfiguration(1, 0, 3); }
        }

        /// <summary>
        /// Gets the configuration for the green.
        /// </summary>
        public static DoublePropertyConfiguration GreenConfiguration
        {
            get { return new DoublePropertyConfiguration(10, 2, 25); }
        }

        private double _multiplierR;
        private double _multiplierG;
        private double _multiplierB;
        private double _saturation;
        private double[] _lutCurve;

        private double _temperatureProperty = TemperatureConfiguration.DefaultValue;
        private double _saturationProperty = SaturationConfiguration.DefaultValue;
        private double _gammaProperty = GammaConfiguration.DefaultValue;
        private double _greenProperty = GreenConfiguration.DefaultValue;

        /// <summary>
        /// Initializes a new instance of the <see cref="WhiteBalance"/> class.
        /// </summary>
        public WhiteBalance() { }

        /// <summary>
        /// Initializes a new instance of the <see cref="WhiteBalance"/> class.
        /// </summary>
        /// <param name="bitmap">The bitmap.</param>
        public WhiteBalance(WriteableBitmap bitmap)
            : base(bitmap) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="WhiteBalance"/> class.
        /// </summary>
        internal WhiteBalance(BaseEffect master, WriteableBitmap bitmap, int progressBegin, int progressEnd)
            : base(master, bitmap, progressBegin, progressEnd) { }

        /// <summary>
        /// Gets or sets the temperature.
        /// </summary>
        public double Temperature
        {
            get { return _temperatureProperty; }
            set { _temperatureProperty = TemperatureConfiguration.FixValue(value); }
        }

        /// <summary>
        /// Gets or sets the saturation.
        /// </summary>
        public double Saturation
        {
            get { return _saturationProperty; }
            set { _saturationProperty = SaturationConfiguration.FixValue(value); }
        }

        /// <summary>
        /// Gets or sets the gamma.
        /// </summary>
        public double Gamma
        {
            get { return _gammaProperty; }
            set { _gammaProperty = GammaConfiguration.FixValue(value); }
        }

        /// <summary>
        /// Gets or sets the green.
        /// </summary>
        public double Green
        {
            get { return _greenProperty; }
            set { _greenProperty = GreenConfiguration.FixValue(value); }
        }

        /// <summary>
        /// Precomputes the channel multipliers, the saturation factor and the gain table that
        /// Execute reads for every pixel.
        /// </summary>
        protected override void Initialize()
        {
            var temperature = Temperature;
            // Green 2..25 gives a divisor of 0.2..2.5, so it is never zero. The default of 10
            // gives 1 and leaves green unchanged.
            var tintN = Green / 10D;
            double multiplierPower;
            // Rows hold the X, Y and Z coefficients. Each multiplier below sums one column, so the
            // indexing is [row, channel].
            double[,] matCieRgb =
                {
                    { 3.24071, -0.969258, 0.0556352      },
                    { -1.53726, 1.87599, -0.203996       },
                    { -0.498571, 0.0415557, 1.05707      }
                };

            double cieX, cieY, cieZ, bbColorR, bbColorG, bbColorB;

            // calc normalized xy coordinates for planck color

            // ingore spectro - use polynominals from http://en.wikipedia.org/wiki/Planckian_locus 
            if (temperature <= 4000)
            {
                // The branches split at 4000 and 7000, and Temperature is kept within 1750..12000.
                cieX = 0.27475e9 / (temperature * temperature * temperature) - 0.98598e6 / (temperature * temperature) + 1.17444e3 / temperature + 0.145986;
            }
            else if (temperature <= 7000)
            {
                cieX = -4.6070e9 / (temperature * temperature * temperature) + 2.9678e6 / (temperature * temperature) + 0.09911e3 / temperature + 0.244063;
            }
            else
            {
                cieX = -2.0064e9 / (temperature * temperature * temperature) + 1.9018e6 / (temperature * temperature) + 0.24748e3 / temperature + 0.237040;
            }
            cieY = -3 * cieX * cieX + 2.870 * cieX - 0.275;

            // convert coordinates to blackbody XYZ
            bbColorR = cieX / cieY;
            // Y is fixed at 1, so X and Z are ratios to Y and only the hue matters, not the
            // intensity.
            bbColorG = 1;
            bbColorB = (1 - cieX - cieY) / cieY;

            // convert blackbody to camera RGB
            _multiplierR = bbColorR * matCieRgb[0, 0] + bbColorG * matCieRgb[1, 0] + bbColorB * matCieRgb[2, 0];
            _multiplierG = bbColorR * matCieRgb[0, 1] + bbColorG * matCieRgb[1, 1] + bbColorB * matCieRgb[2, 1];
            _multiplierB = bbColorR * matCieRgb[0, 2] + bbColorG * matCieRgb[1, 2] + bbColorB * matCieRgb[2, 2];

            // tint is not part of the planckian locus
            // use an arbitrary scale (could be better)
            // tntScale tweaks the range set in the UI, it is just cosmetic
            _multiplierG /= tintN;

            // normalize multipliers - RGB should only reflect color of temperature without influencing the brightness
            _multiplierR = 1 / _multiplierR;
            _multiplierG = 1 / _multiplierG;
            _multiplierB = 1 / _multiplierB;
            // After inversion, dividing by the smallest value makes that channel exactly 1 and the
            // others above 1. The shift therefore only raises channels, and ClampToByte cuts off
            // what passes 255.
            multiplierPower = Math.Min(_multiplierB, Math.Min(_multiplierR, _multiplierG));
            _multiplierR /= multiplierPower;
            _multiplierG /= multiplierPower;
            _multiplierB /= multiplierPower;

            // Saturation 0..200 becomes 0..2. At 0 every channel takes the max channel (gray), 1
            // keeps the colour, and above 1 the channels are pushed further from the max.
            _saturation = Saturation / 100D;

            var gm = Gamma;
            // Maps Gamma 0..3 to an exponent of 2.8..0.33. Both branches give 1.0 at Gamma 1, so
            // the curve is continuous there (1.8*1-0.8 = 0.335*1+0.665 = 1).
            gm = gm >= 1
                ? 0.335 * (2 - gm) + 0.665
                : 1.8 * (2 - gm) - 0.8;

            _lutCurve = new double[256];
            for (int i = 0; i < 256; i++)
            {
                var val = i / 255.0;
                var tmp = Math.Pow(val, gm);
                // Halves the output near black. At val 0.1 the term is exp(-5), about 0.007, so
                // only the darkest levels are damped.
                tmp *= 1 - 0.5 * Math.Exp(-val * val / 0.002);
                // Dividing by val stores a gain rather than an output level; Execute multiplies it
                // by the max channel.
                tmp /= val;
                // At i = 0 the division is 0/0 (NaN), so that entry is forced to 0.
                _lutCurve[i] = val == 0 ? 0 : tmp;
            }
        }

        protected override void Execute()
        {
            var writeableBitmap = Source;

            int[] data = writeableBitmap.Pixels;
            int width = writeableBitmap.PixelWidth;
            int height = writeableBitmap.PixelHeight;
            int percent = 0;
            int index = 0;
            int color, maxColor;
            byte r, g, b;
            double lutCurve;

            // Cancellation is checked once per row. Writes go straight into Pixels, so a cancelled
            // run leaves the upper rows processed and the rest untouched.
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

                    // apply bitmap temperature values
                    r = MathHelper.ClampToByte(r * _multiplierR);
                    g = MathHelper.ClampToByte(g * _multiplierG);
                    b = MathHelper.ClampToByte(b * _multiplierB);

                    // The max of three bytes is always within 0..255, so it is a valid index into
                    // the 256-entry table.
                    maxColor = Math.Max(Math.Max(r, g), b);
                    lutCurve = _lutCurve[maxColor];

                    // The brightest channel is kept, and the others move toward it or away from it
                    // by the saturation factor before the gain is applied.
                    r = MathHelper.ClampToByte((maxColor - _saturation * (maxColor - r)) * lutCurve);
                    g = MathHelper.ClampToByte((maxColor - _saturation * (maxColor - g)) * lutCurve);
                    b = MathHelper.ClampToByte((maxColor - _saturation * (maxColor - b)) * lutCurve);

                    // Alpha is always written as opaque.
                    data[index] = unchecked((int)0xFF000000) | (r << 16) | (g << 8) | b;
                    ++index;
                }

                // Progress is reported only when the percent lands on a multiple of 5. With height
                // 3 the values are 33, 66 and 100, so only 100 is sent, while tall images send the
                // same value for many rows.
                percent = (int)(((y + 1) * 100d) / height);
                if (percent % 5 == 0)
                    UpdateProgress(percent);
            }
        }
    }
}
