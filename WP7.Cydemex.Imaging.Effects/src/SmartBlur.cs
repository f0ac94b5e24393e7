/*
 * Blurs while keeping edges: each pixel is averaged with neighbours up to Radius away, but a
 * neighbour whose colour differs from the centre by more than the threshold on any channel is
 * replaced in the sum by the centre pixel itself. The blur is separable. A horizontal pass writes
 * from the bitmap into a scratch array, then a vertical pass writes from that array back into the
 * bitmap, and each pass reports half the progress. Radius is scaled by PreviewScale, and if that
 * scaling gives zero the image is left untouched.
 */
using System.Windows.Media.Imaging;
using WP7.Cydemex.Imaging;
using WP7.Cydemex.PropertyModel;

namespace WP7.Cydemex.Imaging.Effects
{
    [EffectCategory(EffectCategory.Blurs, true, true)]
    public class SmartBlur : BaseEffect
    {
        #region Fields

        private int _radiusProperty = RadiusConfiguration.DefaultValue;

        private double _thresholdProperty = ThresholdConfiguration.DefaultValue;

        #endregion

        #region Ctor

        public SmartBlur()
        {
        }

        public SmartBlur(WriteableBitmap bitmap)
            : base(bitmap)
        {
        }

        internal SmartBlur(BaseEffect master, WriteableBitmap bitmap, int progressBegin, int progressEnd)
            : base(master, bitmap, progressBegin, progressEnd)
        {
        }

        public static Int32PropertyConfiguration RadiusConfiguration
        {
            get
            {
                return new Int32PropertyConfiguration(2, 0, 5);
            }
        }

        public static DoublePropertyConfiguration ThresholdConfiguration
        {
            get
            {
                return new DoublePropertyConfiguration(10, 0, 25);
            }
        }

        #endregion

        #region Accessors

        public int Radius
        {
            get
            {
                return _radiusProperty;
            }
            set
            {
                _radiusProperty = RadiusConfiguration.FixValue(value);
            }
        }

        public double Threshold
        {
            get
            {
                return _thresholdProperty;
            }
            set
            {
                _thresholdProperty = ThresholdConfiguration.FixValue(value);
            }
        }
        #endregion

        #region Methods

        protected override void Execute()
        {
            int radius = MathHelper.Round(Radius * PreviewScale);
            // Threshold is a percent of 255, truncated: the default of 10 gives 25, so channels
            // within 25 of the centre count as similar.
            int threshold = (int)(255.0 * Threshold / 100.0);

            // This check comes before any pixel is read, so a zero radius (Radius 0, or 2 at a
            // PreviewScale of 0.2) returns with no change.
            if (radius == 0)
                return;

            var bitmap = Source;
            var pixels = bitmap.Pixels;
            int width = bitmap.PixelWidth;
            int height = bitmap.PixelHeight;

            int progress = 0;

            // Holds the horizontal pass, so the vertical pass reads blurred values while the
            // source is being written. The source is not touched until the second pass, so
            // cancelling during the first pass leaves it unchanged.
            int[] newPixelValues = new int[pixels.Length];

            int p1 = 0;
            for (int y = 0; y < height && !Cancelled; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    int pixel1 = pixels[p1];
                    var r1 = (byte)(pixel1 >> 16);
                    var g1 = (byte)(pixel1 >> 8);
                    var b1 = (byte)(pixel1);

                    // count always ends at 1 + 2*radius, because a rejected neighbour still adds
                    // the centre colour. With radius 2, every sum has five terms and is divided by
                    // 5, which keeps the average within 0..255.
                    int sumR = r1, sumG = g1, sumB = b1, count = 1;

                    for (int r = 1; r <= radius; r++)
                    {
                        // Positions past the left or right edge are passed to GetSafePixelPosition
                        // rather than checked here, and the value read there still goes through
                        // the same colour test.
                        int p2 = PixelOps.GetSafePixelPosition(width, height, x - r, y);
                        int pixel2 = pixels[p2];
                        var r2 = (byte)((pixel2 >> 16));
                        var g2 = (byte)((pixel2 >> 8));
                        var b2 = (byte)(pixel2);

                        if (IsInsideColorRange(r1, g1, b1, r2, g2, b2, threshold))
                        {
                            sumR += r2;
                            sumG += g2;
                            sumB += b2;
                        }
                        else
                        {
                            sumR += r1;
                            sumG += g1;
                            sumB += b1;
                        }

                        p2 = PixelOps.GetSafePixelPosition(width, height, x + r, y);
                        pixel2 = pixels[p2];
                        r2 = (byte)((pixel2 >> 16));
                        g2 = (byte)((pixel2 >> 8));
                        b2 = (byte)(pixel2);

                        if (IsInsideColorRange(r1, g1, b1, r2, g2, b2, threshold))
                        {
                            sumR += r2;
                            sumG += g2;
                            sumB += b2;
                        }
                        else
                        {
                            sumR += r1;
                            sumG += g1;
                            sumB += b1;
                        }

                        count += 2;
                    }

                    newPixelValues[p1] = unchecked((int)0xff000000) | (byte)(sumR / count) << 16 | (byte)(sumG / count) << 8 | (byte)(sumB / count);

                    p1++;
                }

                // The horizontal pass maps to progress 0..50, and only multiples of 5 are
                // reported. With height 3, the values are 16, 33 and 50, so only 50 is sent.
                progress = (int)((y + 1) * 50.0 / height);

                if (progress % 5 == 0)
                    UpdateProgress(progress);
            }

            p1 = 0;
            // Walks column by column: p1 steps down by width for each row and is reset to the top
            // of the next column after each column.
            for (int x = 0; x < width && !Cancelled; x++)
            {
                for (int y = 0; y < height; y++)
                {
                    int pixel1 = newPixelValues[p1];
                    var r1 = (byte)(pixel1 >> 16);
                    var g1 = (byte)(pixel1 >> 8);
                    var b1 = (byte)(pixel1);

                    // The centre here is the horizontally blurred value, so this pass compares
                    // blurred colours, not the original ones.
                    int sumR = r1, sumG = g1, sumB = b1, count = 1;

                    for (int r = 1; r <= radius; r++)
                    {
                        int p2 = PixelOps.GetSafePixelPosition(width, height, x, y - r);
                        int pixel2 = newPixelValues[p2];
                        var r2 = (byte)((pixel2 >> 16));
                        var g2 = (byte)((pixel2 >> 8));
                        var b2 = (byte)(pixel2);

                        if (IsInsideColorRange(r1, g1, b1, r2, g2, b2, threshold))
                        {
                            sumR += r2;
                            sumG += g2;
                            sumB += b2;
                        }
                        else
                        {
                            sumR += r1;
                            sumG += g1;
                            sumB += b1;
                        }

                        p2 = PixelOps.GetSafePixelPosition(width, height, x, y + r);
                        pixel2 = newPixelValues[p2];
                        r2 = (byte)((pixel2 >> 16));
                        g2 = (byte)((pixel2 >> 8));
                        b2 = (byte)(pixel2);

                        if (IsInsideColorRange(r1, g1, b1, r2, g2, b2, threshold))
                        {
                            sumR += r2;
                            sumG += g2;
                            sumB += b2;
                        }
                        else
                        {
                            sumR += r1;
                            sumG += g1;
                            sumB += b1;
                        }

                        count += 2;
                    }

                    pixels[p1] = unchecked((int)0xff000000) | (byte)(sumR / count) << 16 | (byte)(sumG / count) << 8 | (byte)(sumB / count);

                    p1 += width;
                }

                progress = (int)((x + 1) * 50.0 / width + 50.0);

                if (progress % 5 == 0)
                    UpdateProgress(progress);

                p1 = x + 1;
            }

            GCHelper.Collect(newPixelValues);
        }

        /// <summary>
        /// True only when every channel of the two colours differs by at most threshold. With
        /// threshold 0 only identical colours pass, which leaves the pixel unchanged either way.
        /// </summary>
        private bool IsInsideColorRange(byte r1, byte g1, byte b1, byte r2, byte g2, byte b2, int threshold)
        {
            if (b1 >= b2 - threshold && b1 <= b2 + threshold && g1 >= g2 - threshold && g1 <= g2 + threshold && r1 >= r2 - threshold && r1 <= r2 + threshold)
                return true;

            return false;
        }
        #endregion
    }
}
