/*
 * Stretches contrast. Initialize builds an intensity histogram from a quarter sampling of the
 * source, takes its lower and upper bounds, and fills a 256-entry table that maps that range onto
 * 0 to 255. Execute passes red, green and blue of every pixel through the same table in place, so
 * it needs Initialize to have run. Output pixels are fully opaque.
 */
using System;
using System.Windows.Media.Imaging;

namespace WP7.Cydemex.Imaging.Effects
{
    [EffectCategory(EffectCategory.CorrectiveAndAdjustment, false)]
    public class Normalize : BaseEffect
    {
        /// <summary>
        /// Histogram of colour data.
        /// </summary>
        private Histogram _histogram;

        /// <summary>
        /// Colour lut.
        /// </summary>
        private byte[] _lut;

        public Normalize()
        {
        }

        public Normalize(WriteableBitmap bitmap)
            : base(bitmap)
        { }

        internal Normalize(BaseEffect master, WriteableBitmap bitmap, int progressBegin, int progressEnd)
            : base(master, bitmap, progressBegin, progressEnd)
        {
        }

        /// <summary>
        /// Initialize effect.
        /// </summary>
        protected override void Initialize()
        {
            _histogram = new Histogram(Source, Histogram.Sampling.Quarter);

            // Both bounds are divided by 255 so they can be compared with i / 255 in the table
            // formula.
            double lower = _histogram.GetLowerBound(Histogram.Channel.Intensity, 1) / 255.0;
            double upper = _histogram.GetUpperBound(Histogram.Channel.Intensity, 1) / 255.0;

            _lut = new byte[256];
            for (int i = 0; i < 256; i++)
            {
                // Equal bounds would divide by zero, so in that case the table stays the identity.
                // Otherwise, bounds of 20 and 220 send 20 to 0, 220 to 255, and 120 to 127.5
                // before ClampToByte. Values outside the bounds fall below 0 or above 255 and also
                // go through ClampToByte.
                if (lower != upper)
                    _lut[i] = MathHelper.ClampToByte(255.0 * (i / 255.0 - lower) / (upper - lower));
                else
                    _lut[i] = (byte)i;
            }
        }

        protected unsafe override void Execute()
        {
            // Initialize Source and Destination bitmap
            var sourceBitmap = Source;

            // Get source data.
            var source = sourceBitmap.Pixels;

            // Get Width and Height info.
            var width = sourceBitmap.PixelWidth;
            var height = sourceBitmap.PixelHeight;

            // Random guff.
            int progress = 0;

            // Iterate through pixel values.

            int index = 0;
            int* sourcePixels;
            fixed (int* p_source = source)
            {
                sourcePixels = p_source;

                int sourcePixel;
                byte r, g, b;
                for (int y = 0; y < height && !Cancelled; y++)
                {
                    for (int x = 0; x < width; x++)
                    {
                        sourcePixel = sourcePixels[index];
                        r = (byte)(sourcePixel >> 16);
                        g = (byte)(sourcePixel >> 8);
                        b = (byte)sourcePixel;

                        // One table serves all three channels. It is built from intensity, so each
                        // channel gets the same stretch.
                        r = _lut[r];
                        g = _lut[g];
                        b = _lut[b];

                        // Write Destination color
                        sourcePixels[index] = (255 << 24) | (r << 16) | (g << 8) | b;

                        index++;
                    }

                    // Update Progress
                    progress = (int)((y + 1) * 100.0 / height);
                    // Progress is the truncated row percentage, reported only on multiples of 5. A
                    // cancel stops between rows, leaving later rows unchanged.
                    if (progress % 5 == 0)
                        UpdateProgress(progress);
                }
            }
        }
    }
}
