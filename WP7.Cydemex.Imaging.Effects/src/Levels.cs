/*
 * Remaps each colour channel through a 256-entry lookup table built from a black point, a white
 * point and a gamma. Initialize converts the percentage properties to 0–1, moves them apart when
 * they are equal, and fills _lut. Execute then replaces every channel of every pixel in place with
 * its table entry, row by row until it finishes or Cancelled is set. One table serves R, G and B
 * alike.
 */
using System;
using System.Windows.Media.Imaging;
using WP7.Cydemex.Imaging;
using WP7.Cydemex.PropertyModel;

namespace WP7.Cydemex.Imaging.Effects
{
    /// <summary>
    /// Levels effect.
    /// </summary>
    [EffectCategory(EffectCategory.Color, true, true)]
    public class Levels : BaseEffect
    {
        #region Parameter Configurations

        public static DoublePropertyConfiguration MinimumConfiguration
        {
            get { return new DoublePropertyConfiguration(0, 0, 100); }
        }

        public static DoublePropertyConfiguration MaximumConfiguration
        {
            get { return new DoublePropertyConfiguration(100, 0, 100); }
        }

        public static DoublePropertyConfiguration GammaConfiguration
        {
            get { return new DoublePropertyConfiguration(1, 0, 10); }
        }

        #endregion

        #region Properties

        private double _minimumProperty = MinimumConfiguration.DefaultValue;
        public double Minimum
        {
            get { return _minimumProperty; }
            set { _minimumProperty = MinimumConfiguration.FixValue(value); }
        }

        private double _maximumProperty = MaximumConfiguration.DefaultValue;
        public double Maximum
        {
            get { return _maximumProperty; }
            set { _maximumProperty = MaximumConfiguration.FixValue(value); }
        }

        private double _gammaProperty = GammaConfiguration.DefaultValue;
        public double Gamma
        {
            get { return _gammaProperty; }
            set { _gammaProperty = GammaConfiguration.FixValue(value); }
        }
        
        #endregion

        #region Initialization

        public Levels()
            : base()
        {
        }

        public Levels(WriteableBitmap bitmap)
            : base(bitmap)
        {
        }

        internal Levels(BaseEffect master, WriteableBitmap bitmap, int progressBegin, int progressEnd)
            : base(master, bitmap, progressBegin, progressEnd)
        {

        }

        /// <summary>
        /// The index is an input channel value from 0 to 255, and the entry is the adjusted value.
        /// Initialize fills it and Execute reads it, so Initialize must run first.
        /// </summary>
        private byte[] _lut;

        protected override void Initialize()
        {
            double min = Minimum / 100.0;
            double max = Maximum / 100.0;
            double gamma = Gamma;

            // Equal black and white points would make the divisor below zero. If both are 0, max
            // rises to 0.01; if both are 1, min drops to 0.99; any other equal pair, such as 0.4,
            // drops min to 0.39.
            if (min == 0 && max == 0)
            {
                max = max + 0.01;
            }
            else if (min == 1 && max == 1)
            {
                min = min - 0.01;
            }
            else if (min == max)
            {
                min = MathHelper.Clamp(min - 0.01, 0, 1);
            }

            _lut = new byte[256];

            for (int i = 0; i < 256; i++)
            {
                // Stretches [min, max] onto 0–255. With min 0.2 and max 0.8, i = 51 gives 0, i =
                // 204 gives 255 and i = 128 gives about 128.3; inputs outside the range clamp to 0
                // or 255.
                double value = MathHelper.Clamp(255 * (i / 255.0 - min) / (max - min), 0, 255);

                if (gamma > 0)
                {
                    // Gamma is applied as the exponent 1 / gamma on the 0–1 value, so gamma 2
                    // turns 0.5 into about 0.707 (180 after scaling) and any gamma above 1 lifts
                    // the midtones.
                    value = 255 * Math.Pow(MathHelper.Clamp(value / 255, 0, 1), 1 / gamma);
                }
                else
                {
                    // The configuration allows a gamma of 0, which would make the exponent 1/0;
                    // this branch instead maps every entry to 0.
                    value = 0;
                }

                _lut[i] = MathHelper.ClampToByte(value);
            }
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
            for (int y = 0; y < sourceHeight && !Cancelled; y++)
            {
                for (int x = 0; x < sourceWidth; x++)
                {
                    pixel = sourcePixels[pixelPosition];
                    sourceR = (byte)(pixel >> 16);
                    sourceG = (byte)(pixel >> 8);
                    sourceB = (byte)pixel;

                    sourceR = _lut[sourceR];
                    sourceG = _lut[sourceG];
                    sourceB = _lut[sourceB];

                    // write back to the bitmap
                    sourcePixels[pixelPosition] = PixelOps.GetPixelInt(sourceR, sourceG, sourceB);
 
                    pixelPosition++;
                }

                // Progress spans 0–100 for this effect on its own and is reported only when it
                // lands on a multiple of 5.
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
