/*
 * Softens a portrait by blending the original image with a toned, blurred copy of itself. Execute
 * snapshots the pixels and blurs the bitmap in place with BoxBlur. It then reduces each blurred
 * pixel to one gray level, adjusts that level with the brightness/contrast table, and tints it
 * through the per-channel warmth tables. The tinted value is overlaid onto the original pixel.
 * Execute uses the tables built in Initialize, so Initialize has to run first.
 */
using System.Windows.Media.Imaging;
using WP7.Cydemex.Imaging;
using WP7.Cydemex.PropertyModel;

namespace WP7.Cydemex.Imaging.Effects
{
    [EffectCategory(EffectCategory.Portrait, true, true)]
    public class SoftenPortrait : BaseEffect
    {
        /// <summary>
        /// The overlay table is indexed [original channel, toned channel]; the other arrays are
        /// 256-entry per-level lookups filled in Initialize.
        /// </summary>
        private byte[,] _blendMode;
        private byte[] _bcLut;
        private byte[] _lutR, _lutG, _lutB;


        public static DoublePropertyConfiguration SoftnessConfiguration
        {
            get { return new DoublePropertyConfiguration(5, 0, 10); }
        }

        private double _softnessProperty = SoftnessConfiguration.DefaultValue;

        public static DoublePropertyConfiguration LightnessConfiguration
	    {
            get { return new DoublePropertyConfiguration(0, -20, 20); }
	    }

        private double _lightnessProperty = LightnessConfiguration.DefaultValue;

        public static DoublePropertyConfiguration WarmthConfiguration
        {
            get { return new DoublePropertyConfiguration(10, 0, 20); }
        }

        private double _warmthProperty = WarmthConfiguration.DefaultValue;

        public SoftenPortrait()
        {
        }

        public SoftenPortrait(WriteableBitmap bitmap)
            : base(bitmap)
        {
        }

        internal SoftenPortrait(
            BaseEffect master,
            WriteableBitmap bitmap,
            int progressBegin,
            int progressEnd)
            : base(master, bitmap, progressBegin, progressEnd)
        {
        }

        public double Softness
        {
            get
            {
                return _softnessProperty;
            }

            set
            {
                _softnessProperty = SoftnessConfiguration.FixValue(value);
            }
        }

        public double Lightness
        {
            get
            {
                return _lightnessProperty;
            }

            set
            {
                _lightnessProperty = LightnessConfiguration.FixValue(value);
            }
        }

        public double Warmth
        {
            get
            {
                return _warmthProperty;
            }

            set
            {
                _warmthProperty = WarmthConfiguration.FixValue(value);
            }
        }

        protected override void Initialize()
        {
            _blendMode = BlendHelper.CreateOverlayBlendMode(1);
            // Positive Lightness shifts levels up and shrinks contrast, negative Lightness shifts
            // them down and stretches contrast, and zero makes _bcLut the identity. Example:
            // Lightness 10 gives brightness 25.5 and cfactor -0.05, so min = 0.95 and mid-gray 127
            // maps to 25.5 * 0.95 + 127 ≈ 151. Lightness -10 gives max = 0.95, and 127 maps to
            // about 100.
            double brightness = Lightness / 100 * 255;
            double cfactor = -(Lightness / 2) / 100;
            double warmth = Warmth / 100;
            double min = 1;
            double max = 1;
            if (cfactor < 0)
                min = cfactor + 1;
            else if (cfactor > 0)
                max = 1 - cfactor;
            _bcLut = new byte[256];
            for (int i = 0; i < 256; i++)
                _bcLut[i] = MathHelper.ClampToByte(((i - 127 + brightness) * min) / max + 127);
            _lutR = new byte[256];
            _lutG = new byte[256];
            _lutB = new byte[256];
            for (int i = 0; i < 256; i++)
            {
                // Warmth scales red up and blue down by the same fraction and leaves green alone.
                // At Warmth 10, level 200 becomes red 220, green 200, blue 180.
                _lutR[i] = MathHelper.ClampToByte(i * (1 + warmth));
                _lutG[i] = (byte)i;
                _lutB[i] = MathHelper.ClampToByte(i * (1 - warmth));
            }
        }

        protected override void Execute()
        {
            WriteableBitmap bitmap = Source;
            int[] pixels = bitmap.Pixels;
            int w = bitmap.PixelWidth;
            int h = bitmap.PixelHeight;
            int progress = 0;

            // кэшируем исходное изображение
            int[] original = (int[])pixels.Clone();
            UpdateProgress(1);

            // The blur writes into this same bitmap, so original is the only unblurred copy and
            // must be taken before Apply. The blur reports into the 1..80 band and the loop below
            // fills 80..100.
            BoxBlur filter = new BoxBlur(this, bitmap, 1, 80);
            // Softness 5 gives a blur radius of 10.
            int radius = MathHelper.Round(Softness * 2);
            filter.Radius = radius;
            filter.Apply();

            int i = 0;
            for (int y = 0; y < h && !Cancelled; y++)
            {
                for (int x = 0; x < w; x++)
                {
                    int originalColor = original[i];
                    byte originalR = (byte)(originalColor >> 16);
                    byte originalG = (byte)(originalColor >> 8);
                    byte originalB = (byte)(originalColor);

                    int color = pixels[i];
                    byte r = (byte)(color >> 16);
                    byte g = (byte)(color >> 8);
                    byte b = (byte)(color);

                    // grayscale
                    byte avg = (byte)((b * 117 + g * 601 + r * 306) >> 10);

                    // brightness/contrast
                    byte toned = _bcLut[avg];

                    // warmth/endomorph
                    r = _lutR[toned];
                    g = _lutG[toned];
                    b = _lutB[toned];

                    // The original, unblurred channel is the first index and the toned level the
                    // second, so the blur reaches the output only through the toned layer.
                    r = _blendMode[originalR, r];
                    g = _blendMode[originalG, g];
                    b = _blendMode[originalB, b];

                    pixels[i] = unchecked((int)0xFF000000) | (r << 16) | (g << 8) | (b);
                    i++;
                }
                // This loop fills the 80 to 100 band; with h = 400, row 99 gives 100 * 20 / 400 +
                // 80 = 85.
                progress = (int)((y + 1) * 20 / h + 80);
                if ((progress % 5) == 0)
                    UpdateProgress(progress);
            }
            GCHelper.Collect(original);
        }
    }
}
