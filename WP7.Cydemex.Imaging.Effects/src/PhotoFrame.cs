/*
 * Lays a bundled frame picture over an image. Execute decodes the chosen embedded resource inside
 * CrossThreadContext, turns it a quarter turn when its orientation differs from the source's,
 * resizes it to the source dimensions and copies its pixels out. The main loop then screens each
 * source channel with the matching frame channel and writes the result back in place. Initialize
 * only builds the full-strength screen table that Execute reads.
 */
using System.Windows.Media.Imaging;
using WP7.Cydemex.Imaging;
using WP7.Cydemex.PropertyModel;

namespace WP7.Cydemex.Imaging.Effects
{
    /// <summary>
    /// Photo Frame effect.
    /// </summary>
    [EffectCategory(EffectCategory.Special, false, true)]
    public class PhotoFrame : BaseEffect
    {
        #region Parameter Configurations

        /// <summary>
        /// Each option selects one embedded image resource in Execute.
        /// </summary>
        public enum FrameTypeOption { Grunge, BrokenGlass }

        public static EnumPropertyConfiguration<FrameTypeOption> FrameTypeConfiguration
        {
            get { return new EnumPropertyConfiguration<FrameTypeOption>(FrameTypeOption.Grunge); }
        }

        #endregion

        #region Properties

        private FrameTypeOption _frameTypeProperty = FrameTypeConfiguration.DefaultValue;
        public FrameTypeOption FrameType
        {
            get { return _frameTypeProperty; }
            set { _frameTypeProperty = FrameTypeConfiguration.FixValue(value); }
        }
        
        #endregion

        #region Initialization

        public PhotoFrame()
            : base()
        {
        }

        public PhotoFrame(WriteableBitmap bitmap)
            : base(bitmap)
        {
        }

        internal PhotoFrame(BaseEffect master, WriteableBitmap bitmap, int progressBegin, int progressEnd)
            : base(master, bitmap, progressBegin, progressEnd)
        {

        }

        /// <summary>
        /// A 256×256 screen table indexed [source channel, frame channel].
        /// </summary>
        private byte[,] _blendMode;

        protected override void Initialize()
        {
            _blendMode = BlendHelper.CreateScreenBlendMode(1.0);
        }

        protected override void Execute()
        {
            WriteableBitmap source = Source;
            int[] sourcePixels = source.Pixels;
            int width = source.PixelWidth;
            int height = source.PixelHeight;
            int progress = 0;

            // This is assigned inside the delegate and read after it, so the loop relies on
            // CrossThreadContext having run the delegate to completion by the time it returns.
            int[] framePixels = null;
            CrossThreadContext(() =>
            {
                BitmapImage frameImage = new BitmapImage();
                // None, rather than the default delayed creation, makes the image decode when
                // SetSource is called, so the WriteableBitmap built from it has pixels.
                frameImage.CreateOptions = BitmapCreateOptions.None;
                switch (FrameType)
                {
                    case FrameTypeOption.Grunge:
                        frameImage.SetSource(GetType().Assembly.GetManifestResourceStream("WP7.Cydemex.Imaging.Effects.Resources.Images.framegrunge.jpg"));
                        break;
                    case FrameTypeOption.BrokenGlass:
                        frameImage.SetSource(GetType().Assembly.GetManifestResourceStream("WP7.Cydemex.Imaging.Effects.Resources.Images.brokenglass.png"));
                        break;
                }
                WriteableBitmap tempBitmap = new WriteableBitmap(frameImage);
                WriteableBitmap framed = tempBitmap;
                double ratioFrame = (double)tempBitmap.PixelWidth / tempBitmap.PixelHeight;
                double ratioSource = (double)width / height;
                // Rotates only when one image is landscape and the other portrait; for example, an
                // 800×600 frame (ratio 1.33) over a 600×800 photo (0.75) is turned 90° clockwise.
                // An exactly square image on either side never triggers a rotation.
                if ((ratioFrame > 1 && ratioSource < 1) || (ratioFrame < 1 && ratioSource > 1))
                {
                    framed = BitmapOps.RotateBitmap90CW(tempBitmap);
                }
                // The result must be exactly width × height, because the blend loop indexes
                // framePixels with the same position as sourcePixels.
                WriteableBitmap finalFrame = BitmapOps.AdjustBitmapSize(framed, width, height, false);

                // The pixels are cloned before their bitmaps are passed to GCHelper.Collect.
                framePixels = (int[])finalFrame.Pixels.Clone();

                // garbage collection
                System.GCHelper.Collect(finalFrame, tempBitmap, framed, frameImage);
            });

            int pixelPosition = 0;

            int pixel, framePixel;
            byte sourceR, sourceG, sourceB, frameR, frameG, frameB;
            for (int h = 0; h < height && !Cancelled; h++)
            {
                for (int w = 0; w < width; w++)
                {
                    pixel = sourcePixels[pixelPosition];
                    sourceR = (byte)(pixel >> 16);
                    sourceG = (byte)(pixel >> 8);
                    sourceB = (byte)pixel;

                    framePixel = framePixels[pixelPosition];
                    frameR = (byte)(framePixel >> 16);
                    frameG = (byte)(framePixel >> 8);
                    frameB = (byte)framePixel;

                    sourceR = _blendMode[sourceR, frameR];
                    sourceG = _blendMode[sourceG, frameG];
                    sourceB = _blendMode[sourceB, frameB];

                    // write back to the bitmap
                    sourcePixels[pixelPosition] = PixelOps.GetPixelInt(sourceR, sourceG, sourceB);

                    pixelPosition++;
                }
                // Progress is 0–100 for this effect and is reported only on multiples of 5.
                progress = (int)((h + 1) * 100 / (double)height);
                if (progress % 5 == 0)
                {
                    UpdateProgress(progress);
                }
            }

            // garbage collection
            System.GCHelper.Collect(framePixels);
        }

        #endregion
    }
}
