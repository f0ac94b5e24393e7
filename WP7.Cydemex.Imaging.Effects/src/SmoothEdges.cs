/*
 * Modulates the original image by an edge map taken from a blurred greyscale copy. Execute saves
 * the original pixels, blurs the bitmap with a GaussianBlur sub-effect (progress 1–60) and
 * converts it to greyscale (60–70). It then compares each pixel's grey value with one neighbour
 * offset along x and one along y, maps the gradient size through _lut, and hard-light blends each
 * original channel with that value (70–100). Initialize precomputes the blend table, the offsets
 * and the lookup table.
 */
using System;
using System.Linq;
using System.Windows.Media.Imaging;
using WP7.Cydemex.Imaging;
using WP7.Cydemex.PropertyModel;

namespace WP7.Cydemex.Imaging.Effects
{
    /// <summary>
    /// Smooth edges effect.
    /// </summary>
    [EffectCategory(EffectCategory.Lighting, true, false)]
    public class SmoothEdges : BaseEffect
    {
        #region Parameter Configurations

        public static DoublePropertyConfiguration IntensityConfiguration
        {
            get { return new DoublePropertyConfiguration(3, 0, 8); }
        }

        public static DoublePropertyConfiguration AngleConfiguration
        {
            get { return new DoublePropertyConfiguration(45, 0, 360); }
        }

        public static DoublePropertyConfiguration BorderWidthConfiguration
        {
            get { return new DoublePropertyConfiguration(3, 1, 10); }
        }

        public static DoublePropertyConfiguration SmoothnessConfiguration
        {
            get { return new DoublePropertyConfiguration(5, 0, 20); }
        }

        #endregion

        #region Properties

        private double _intensityProperty = IntensityConfiguration.DefaultValue;
        public double Intensity
        {
            get { return _intensityProperty; }
            set { _intensityProperty = IntensityConfiguration.FixValue(value); }
        }

        private double _angleProperty = AngleConfiguration.DefaultValue;
        public double Angle
        {
            get { return _angleProperty; }
            set { _angleProperty = AngleConfiguration.FixValue(value); }
        }

        private double _borderWidthProperty = BorderWidthConfiguration.DefaultValue;
        public double BorderWidth
        {
            get { return _borderWidthProperty; }
            set { _borderWidthProperty = BorderWidthConfiguration.FixValue(value); }
        }

        private double _smoothnessProperty = SmoothnessConfiguration.DefaultValue;
        public double Smoothness
        {
            get { return _smoothnessProperty; }
            set { _smoothnessProperty = SmoothnessConfiguration.FixValue(value); }
        }

        #endregion

        #region Initialization

        public SmoothEdges()
            : base()
        {
        }

        public SmoothEdges(WriteableBitmap bitmap)
            : base(bitmap)
        {
        }

        internal SmoothEdges(BaseEffect master, WriteableBitmap bitmap, int progressBegin, int progressEnd)
            : base(master, bitmap, progressBegin, progressEnd)
        {

        }

        /// <summary>
        /// A full-strength hard-light table indexed [original channel, edge value].
        /// </summary>
        private byte[,] _blendMode;

        /// <summary>
        /// Maps the gradient size to an edge value: 255 where the grey image is flat, falling
        /// toward 0 as the difference grows.
        /// </summary>
        private byte[] _lut;

        private int _offsetX;

        private int _offsetY;

        protected override void Initialize()
        {
            _blendMode = BlendHelper.CreateHardLightBlendMode(1.0);

            // BorderWidth is multiplied by PreviewScale and kept to at least 1 pixel.
            double radius = Math.Max(BorderWidth * PreviewScale, 1.0);
            // With radius 3 and an angle of 45°, both offsets round to 2 (3 × 0.707 ≈ 2.12). At
            // 180° they are −3 and 0, so the y comparison is against the pixel itself and always
            // contributes zero.
            _offsetX = (int)Math.Round(radius * Math.Cos(MathHelper.Radians(Angle)), 0);
            _offsetY = (int)Math.Round(radius * Math.Sin(MathHelper.Radians(Angle)), 0);

            // 510 entries cover every possible index, since the largest gradient is sqrt(255² +
            // 255²) ≈ 360.6, truncated to 360.
            _lut = new byte[510];
            for (int i = 0; i < 510; i++)
            {
                // Intensity sets the slope as a power of two. At the default 3, each unit of
                // gradient subtracts 8, so index 10 gives 175 and every index from 32 upward gives
                // 0 after clamping.
                _lut[i] = MathHelper.ClampToByte(255 - i * Math.Pow(2, Intensity));
            }
        }

        protected override void Execute()
        {
            WriteableBitmap source = Source;
            int[] sourcePixels = source.Pixels;
            int sourceWidth = source.PixelWidth;
            int sourceHeight = source.PixelHeight;

            int[] originalPixels = (int[])sourcePixels.Clone();
            
            // blur
            UpdateProgress(1);
            // This pass and the greyscale pass overwrite sourcePixels, so originalPixels, cloned
            // above, is where the final blend reads colour.
            GaussianBlur blurEffect = new GaussianBlur(this, source, 1, 60);
            blurEffect.Radius = MathHelper.Round(Smoothness);
            blurEffect.Apply();
          
            // grayscale
            new Grayscale(this, source, 60, 70).Apply();
            // Neighbours are read from a copy: at angles past 90° they lie in pixels already written.
            int[] grey = (int[])sourcePixels.Clone();

            // edge detection
            int pixelPosition = 0;
            int originalPixel, greyPixel, neighbourPixel;
            byte originalR, originalG, originalB, pointR, pointXR, pointYR;
            int deltaX, deltaY, delta;
            for (int y = 0; y < sourceHeight && !Cancelled; y++)
            {
                for (int x = 0; x < sourceWidth; x++)
                {
                    originalPixel = originalPixels[pixelPosition];
                    originalR = (byte)(originalPixel >> 16);
                    originalG = (byte)(originalPixel >> 8);
                    originalB = (byte)originalPixel;

                    greyPixel = sourcePixels[pixelPosition];
                    // Only the lowest byte of the greyscale pixels is read. The pixel's own grey
                    // value comes from sourcePixels before this position is overwritten at the end
                    // of the iteration.
                    pointR = (byte)greyPixel;

                    neighbourPixel = grey[PixelOps.GetSafePixelPosition(sourceWidth, sourceHeight, x + _offsetX, y)];
                    pointXR = (byte)neighbourPixel;

                    neighbourPixel = grey[PixelOps.GetSafePixelPosition(sourceWidth, sourceHeight, x, y + _offsetY)];
                    pointYR = (byte)neighbourPixel;

                    deltaX = (pointR - pointXR) * (pointR - pointXR);
                    deltaY = (pointR - pointYR) * (pointR - pointYR);
                    // For example, grey 100 here, 90 at the x neighbour and 100 at the y neighbour
                    // gives sqrt(100) = 10, which the default table maps to 175.
                    delta = _lut[(int)Math.Sqrt(deltaX + deltaY)];

                    originalR = _blendMode[originalR, delta];
                    originalG = _blendMode[originalG, delta];
                    originalB = _blendMode[originalB, delta];

                    // write back to the bitmap
                    sourcePixels[pixelPosition] = PixelOps.GetPixelInt(originalR, originalG, originalB);

                    pixelPosition++;
                }
                // Rows map onto 70–100, following on from the blur and greyscale stages.
                int overallProgress = (int)((y + 1) * 30 / (double)sourceHeight + 70);
                if (overallProgress % 5 == 0)
                {
                    UpdateProgress(overallProgress);
                }
            }

            // garbage collection
            System.GCHelper.Collect(originalPixels, grey);
        }

        #endregion
    }
}
