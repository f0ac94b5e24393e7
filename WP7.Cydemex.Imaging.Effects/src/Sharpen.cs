/*
 * Sharpens using each pixel's 3×3 neighbourhood. Each output channel is ten times the centre minus
 * the sum of all nine neighbourhood samples, clamped to a byte and then blended back toward the
 * original by Amount. Samples come from a copy of the pixels made before the loop, so pixels
 * already rewritten in place do not affect later ones. Initialize converts Amount to the 0–1
 * factor that Execute uses.
 */
using System.Windows.Media.Imaging;
using WP7.Cydemex.Imaging;
using WP7.Cydemex.PropertyModel;

namespace WP7.Cydemex.Imaging.Effects
{
    /// <summary>
    /// Sharpen effect.
    /// </summary>
    [EffectCategory(EffectCategory.Color, true, true)]
    public class Sharpen : BaseEffect
    {
        #region Parameter Configurations

        public static DoublePropertyConfiguration AmountConfiguration
        {
            get { return new DoublePropertyConfiguration(25, 0, 100); }
        }

        #endregion

        #region Properties

        private double _amountProperty = AmountConfiguration.DefaultValue;
        public double Amount
        {
            get { return _amountProperty; }
            set { _amountProperty = AmountConfiguration.FixValue(value); }
        }

        #endregion

        #region Initialization

        public Sharpen()
            : base()
        {
        }

        public Sharpen(WriteableBitmap bitmap)
            : base(bitmap)
        {
        }

        internal Sharpen(BaseEffect master, WriteableBitmap bitmap, int progressBegin, int progressEnd)
            : base(master, bitmap, progressBegin, progressEnd)
        {

        }

        /// <summary>
        /// Amount (0–100) scaled to 0–1; it is the weight passed to Lerp between the original value
        /// and the sharpened value.
        /// </summary>
        private double _amount;

        protected override void Initialize()
        {
            _amount = Amount / 100.0;
        }

        protected override void Execute()
        {
            WriteableBitmap source = Source;
            int[] sourcePixels = source.Pixels;
            int sourceWidth = source.PixelWidth;
            int sourceHeight = source.PixelHeight;

            // Neighbours must be unmodified values; reading sourcePixels instead would pick up
            // already-sharpened pixels above and to the left.
            int[] originalPixels = (int[])sourcePixels.Clone();

            int pixelPosition = 0;

            int pixelOriginal, pixelNew, tempPosition;
            byte sourceR, sourceG, sourceB, newR, newG, newB, tempPixelR, tempPixelG, tempPixelB;
            int valueR, valueG, valueB;
            for (int y = 0; y < sourceHeight && !Cancelled; y++)
            {
                for (int x = 0; x < sourceWidth; x++)
                {
                    pixelOriginal = originalPixels[pixelPosition];
                    sourceR = (byte)(pixelOriginal >> 16);
                    sourceG = (byte)(pixelOriginal >> 8);
                    sourceB = (byte)pixelOriginal;

                    // The centre is weighted 10 here, and the loop below subtracts it once, which
                    // gives 9 × centre minus the eight surrounding pixels; in a flat area of 100
                    // that is 1000 − 900 = 100, so the pixel is unchanged.
                    valueR = sourceR * 10;
                    valueG = sourceG * 10;
                    valueB = sourceB * 10;

                    for (int offsetY = -1; offsetY <= 1; offsetY++)
                    {
                        int sampleY = y + offsetY;
                        for (int offsetX = -1; offsetX <= 1; offsetX++)
                        {
                            int sampleX = x + offsetX;

                            // get the pixel value
                            tempPosition = PixelOps.GetSafePixelPosition(sourceWidth, sourceHeight, sampleX, sampleY);
                            pixelNew = originalPixels[tempPosition];
                            tempPixelR = (byte)(pixelNew >> 16);
                            tempPixelG = (byte)(pixelNew >> 8);
                            tempPixelB = (byte)pixelNew;

                            // The sums are ints because they leave byte range: a white centre
                            // among black neighbours gives 2550 − 255 = 2295, and a black centre
                            // among white ones gives 0 − 8 × 255 = −2040. ClampToByte brings them
                            // into 0–255 before the final blend.
                            valueR -= tempPixelR;
                            valueG -= tempPixelG;
                            valueB -= tempPixelB;
                        }
                    }

                    // final value
                    newR = (byte)MathHelper.Lerp(sourceR, MathHelper.ClampToByte(valueR), _amount);
                    newG = (byte)MathHelper.Lerp(sourceG, MathHelper.ClampToByte(valueG), _amount);
                    newB = (byte)MathHelper.Lerp(sourceB, MathHelper.ClampToByte(valueB), _amount);

                    // write back to the bitmap
                    sourcePixels[pixelPosition] = PixelOps.GetPixelInt(newR, newG, newB);

                    pixelPosition++;
                }

                // Progress is 0–100 and is reported only on multiples of 5.
                int overallProgress = (int)((y + 1) * 100 / (double)sourceHeight);
                if (overallProgress % 5 == 0)
                {
                    UpdateProgress(overallProgress);
                }
            }

            // garbage collection
            System.GCHelper.Collect(originalPixels);
        }

        #endregion
    }
}
