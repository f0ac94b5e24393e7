/*
 * Combines an image with a blurred copy of itself. The blurred pixels are screened with themselves
 * and the result is overlaid onto a saved copy of the original. Execute saves the original pixels,
 * runs a BoxBlur sub-effect on the same bitmap with the progress range 1–80, and then combines the
 * two pixel arrays in place, reporting 80–100 for that pass. Initialize builds both blend tables
 * beforehand.
 */
using System.Windows.Media.Imaging;
using WP7.Cydemex.Imaging;
using WP7.Cydemex.PropertyModel;

namespace WP7.Cydemex.Imaging.Effects
{
    /// <summary>
    /// Orton effect.
    /// </summary>
    [EffectCategory(EffectCategory.Stylize, true, true)]
    public class Orton : BaseEffect
    {
        #region Parameter Configurations

        public static DoublePropertyConfiguration SmoothnessConfiguration
        {
            get { return new DoublePropertyConfiguration(5, 0, 20); }
        }

        public static DoublePropertyConfiguration IntensityConfiguration
        {
            get { return new DoublePropertyConfiguration(80, 0, 100); }
        }

        #endregion

        #region Properties

        private double _smoothnessProperty = SmoothnessConfiguration.DefaultValue;
        public double Smoothness
        {
            get { return _smoothnessProperty; }
            set { _smoothnessProperty = SmoothnessConfiguration.FixValue(value); }
        }

        private double _intensityProperty = IntensityConfiguration.DefaultValue;
        public double Intensity
        {
            get { return _intensityProperty; }
            set { _intensityProperty = IntensityConfiguration.FixValue(value); }
        }
        
        #endregion

        #region Initialization

        public Orton()
            : base()
        {
        }

        public Orton(WriteableBitmap bitmap)
            : base(bitmap)
        {
        }

        internal Orton(BaseEffect master, WriteableBitmap bitmap, int progressBegin, int progressEnd)
            : base(master, bitmap, progressBegin, progressEnd)
        {

        }

        /// <summary>
        /// A screen table at a fixed strength of 0.8, indexed with the blurred value in both
        /// positions so the blurred layer is blended with itself.
        /// </summary>
        private byte[,] _screenMode;

        /// <summary>
        /// An overlay table whose strength comes from Intensity (0–100 scaled to 0–1); it places
        /// the screened blur over the original.
        /// </summary>
        private byte[,] _overlayMode;

        protected override void Initialize()
        {
            _screenMode = BlendHelper.CreateScreenBlendMode(0.8);
            _overlayMode = BlendHelper.CreateOverlayBlendMode(Intensity / 100.0);
        }

        protected override void Execute()
        {
            WriteableBitmap source = Source;
            int[] sourcePixels = source.Pixels;
            int sourceWidth = source.PixelWidth;
            int sourceHeight = source.PixelHeight;

            // The blur below overwrites sourcePixels, so the unblurred values must be copied
            // first; without this copy both blend inputs would be blurred.
            int[] originalPixels = (int[])sourcePixels.Clone();

            UpdateProgress(1);
            // Passing this as master with the range 1–80 lets the blur fill the first part of this
            // effect's progress; the combine loop covers 80–100.
            BoxBlur blurEffect = new BoxBlur(this, source, 1, 80);
            // Smoothness (0–20) becomes a whole-number radius through MathHelper.Round.
            blurEffect.Radius = MathHelper.Round(Smoothness);
            blurEffect.Apply();

            // combine images
            int pixelPosition = 0;
            int originalPixel, blurredPixel;
            byte originalR, originalG, originalB, blurredR, blurredG, blurredB;
            for (int y = 0; y < sourceHeight && !Cancelled; y++)
            {
                for (int x = 0; x < sourceWidth; x++)
                {
                    originalPixel = originalPixels[pixelPosition];
                    originalR = (byte)(originalPixel >> 16);
                    originalG = (byte)(originalPixel >> 8);
                    originalB = (byte)originalPixel;

                    // After Apply, sourcePixels is read as the blurred image, so this loop relies
                    // on the blur writing into the same array held here.
                    blurredPixel = sourcePixels[pixelPosition];
                    blurredR = (byte)(blurredPixel >> 16);
                    blurredG = (byte)(blurredPixel >> 8);
                    blurredB = (byte)blurredPixel;

                    // The inner lookup screens the blurred channel with itself, and the outer
                    // lookup overlays that result onto the original channel.
                    originalR = _overlayMode[originalR, _screenMode[blurredR, blurredR]];
                    originalG = _overlayMode[originalG, _screenMode[blurredG, blurredG]];
                    originalB = _overlayMode[originalB, _screenMode[blurredB, blurredB]];

                    // write back to the bitmap
                    sourcePixels[pixelPosition] = PixelOps.GetPixelInt(originalR, originalG, originalB);

                    pixelPosition++;
                }
                int overallProgress = (int)((y + 1) * 20 / (double)sourceHeight + 80);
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
