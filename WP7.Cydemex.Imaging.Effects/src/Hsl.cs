/*
 * Adjusts hue, saturation and lightness of each pixel of Source in place, or tints it when
 * Colorize is set. The static configuration getters supply the backing fields' defaults and,
 * through FixValue, adjust each value assigned to a property. Execute derives its factors once.
 * Then, for each pixel, it takes a gray level, rescales saturation or builds a tint, and shifts
 * hue through an HSV round trip. Finally it blends toward white or black and writes an opaque
 * pixel back.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using WP7.Cydemex.PropertyModel;

namespace WP7.Cydemex.Imaging.Effects
{
    /// <summary>
    /// Efekt zmieniający profil kolorów obrazu poprzez zmianę barwy,
    /// nasycenia i jasności.
    /// </summary>
    [EffectCategory(EffectCategory.Colors)]
    public class Hsl : BaseEffect
    {
        /// <summary>
        /// Konfiguracja właściwości <see cref="Hue"/>.
        /// </summary>
        public static DoublePropertyConfiguration HueConfiguration
        {
            get
            {
                // Returned as a new object on each read. The backing field takes its DefaultValue
                // and the Hue setter passes every value through its FixValue, so these three
                // arguments are the one place the hue settings live.
                return new DoublePropertyConfiguration(
                    0,
                    -180,
                    180);
            }
        }

        /// <summary>
        /// Konfiguracja właściwości <see cref="Saturation"/>.
        /// </summary>
        public static DoublePropertyConfiguration SaturationConfiguration
        {
            get
            {
                return new DoublePropertyConfiguration(
                    0,
                    -100,
                    100);
            }
        }

        /// <summary>
        /// Konfiguracja właściwości <see cref="Lightness"/>.
        /// </summary>
        public static DoublePropertyConfiguration LightnessConfiguration
        {
            get
            {
                return new DoublePropertyConfiguration(
                    0,
                    -100,
                    100);
            }
        }

        /// <summary>
        /// Konfiguracja właściwości <see cref="Colorize"/>.
        /// </summary>
        public static BooleanPropertyConfiguration ColorizeConfiguration
        {
            get
            {
                return new BooleanPropertyConfiguration(false);
            }
        }

        /// <summary>
        /// Będące podstawą właściwości.
        /// </summary>
        private double _hueProperty = HueConfiguration.DefaultValue;

        /// <summary>
        /// Będące podstawą właściwości.
        /// </summary>
        private double _saturationProperty = SaturationConfiguration.DefaultValue;

        /// <summary>
        /// Będące podstawą właściwości.
        /// </summary>
        private double _lightnessProperty = LightnessConfiguration.DefaultValue;

        /// <summary>
        /// Będące podstawą właściwości.
        /// </summary>
        private bool _colorizeProperty = ColorizeConfiguration.DefaultValue;

        /// <summary>
        /// Zwraca lub ustawia współczynnik podkręcenia koloru.
        /// </summary>
        public double Hue
        {
            get { return _hueProperty; }
            // Stores only what FixValue returns, so Execute reads a value already adjusted by the
            // configuration.
            set { _hueProperty = HueConfiguration.FixValue(value); }
        }

        /// <summary>
        /// Zwraca lub ustawia współczynnik nasycenia koloru.
        /// </summary>
        public double Saturation
        {
            get { return _saturationProperty; }
            set { _saturationProperty = SaturationConfiguration.FixValue(value); }
        }

        /// <summary>
        /// Zwraca lub ustawia współczynnik jasności poszczególnych pixeli.
        /// </summary>
        public double Lightness
        {
            get { return _lightnessProperty; }
            set { _lightnessProperty = LightnessConfiguration.FixValue(value); }
        }

        /// <summary>
        /// Zwraca lub ustawia wartość kolorujące.
        /// </summary>
        public bool Colorize
        {
            get { return _colorizeProperty; }
            set { _colorizeProperty = ColorizeConfiguration.FixValue(value); }
        }

        /// <summary>
        /// Tworzy now instację.
        /// </summary>
        public Hsl()
        {
        }

        /// <summary>
        /// Tworzy now instację.
        /// </summary>
        public Hsl(WriteableBitmap bitmap)
            : base(bitmap)
        {
        }

        internal Hsl(
            BaseEffect master, WriteableBitmap bitmap,
            int progressBegin, int progressEnd)
            : base(master, bitmap, progressBegin, progressEnd)
        {
        }

        protected override void Initialize()
        {
        }

        protected override void Execute()
        {
            var bitmap = Source;

            int[] pixels = bitmap.Pixels;
            int width = bitmap.PixelWidth;
            int height = bitmap.PixelHeight;
            int progress = 0;

            int index = 0;
            int i, ir, ig, ib;
            double r, g, b;
            double rr, rg, rb, gray;
            double hr, hs, hl;

            var colorize = Colorize;
            // Degrees become sixths of a turn to match the 0..6 hue range wrapped below; for
            // example 90 becomes 1.5 and -180 becomes -3.
            var hue = Hue / 60;
            // Saturation -100 gives factor 0 (grayscale), 0 gives 1 (no change) and 100 gives 2
            // (channel distance from gray doubled).
            var sat = (Saturation + 100) / 100;
            var light = Lightness / 100;
            // A positive Lightness blends toward white (1), a negative one toward black (0).
            // lightDest is the blend amount, so Lightness -40 gives target 0 and amount 0.4.
            var toWhite = light > 0 ? 1 : 0;
            var lightDest = Math.Abs(light);

            if (colorize)
            {
                // In colorize mode the factor range 0..2 is mapped onto 1..2, so the tint never
                // falls below the gray level; Saturation 0 gives 1.5.
                sat /= 2;
                sat++;
            }

            // Cancelled is checked only before each row, so a cancel leaves earlier rows changed
            // and later rows untouched.
            for (int y = 0; y < height && !Cancelled; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    i = pixels[index];
                    // The byte casts keep only red, green and blue from the packed ARGB value;
                    // alpha is dropped and later replaced by 0xFF.
                    ir = (byte)(i >> 16);
                    ig = (byte)(i >> 8);
                    ib = (byte)i;

                    r = ir / 255d;
                    g = ig / 255d;
                    b = ib / 255d;
                    // The weights 306, 601 and 117 sum to 1024, so the shift by 10 divides by
                    // their total, giving about 0.299 R + 0.587 G + 0.114 B. For example, pure
                    // white gives (255 * 1024) >> 10 = 255, i.e. 1.
                    gray = ((ib * 117 + ig * 601 + ir * 306) >> 10) / 255d;
                    if (colorize)
                    {
                        // Only red is scaled while green and blue stay at the gray level, so the
                        // pixel becomes a tint whose strength grows with sat. The hue shift below
                        // then turns that tint to the chosen color.
                        r = MathHelper.Clamp(gray * sat, 0, 1);
                        g = gray;
                        b = gray;
                    }
                    else
                    {
                        // Each channel's distance from gray is multiplied by sat and clamped. With
                        // gray 0.5, r 0.7 and sat 2, red becomes 0.9, while sat 0 collapses all
                        // three to gray.
                        r = MathHelper.Clamp(gray + (r - gray) * sat, 0, 1);
                        g = MathHelper.Clamp(gray + (g - gray) * sat, 0, 1);
                        b = MathHelper.Clamp(gray + (b - gray) * sat, 0, 1);
                    }

                    ColorSpaceConverter.RgbToHsv(
                        r, g, b,
                        out hr, out hs, out hl);

                    hr += hue;
                    // Wraps the shifted hue back into 0..6 (5 + 1.5 = 6.5 becomes 0.5), but only
                    // when hr is finite. Adding or subtracting 6 leaves an infinite value
                    // unchanged, so the loops would never end.
                    if (DoubleExtensions.IsFinite(hr))
                    {
                        while (hr < 0)
                            hr += 6;
                        while (hr > 6)
                            hr -= 6;
                    }

                    ColorSpaceConverter.HsvToRgb(
                        hr, hs, hl,
                        out r, out g, out b);

                    // Lightness 0 skips the blend. Otherwise each channel is moved toward toWhite
                    // by lightDest before scaling to 0..255 and clamping to a byte.
                    if (light != 0)
                    {
                        ir = MathHelper.ClampToByte(
                            MathHelper.Lerp(r, toWhite, lightDest) * 255);
                        ig = MathHelper.ClampToByte(
                            MathHelper.Lerp(g, toWhite, lightDest) * 255);
                        ib = MathHelper.ClampToByte(
                            MathHelper.Lerp(b, toWhite, lightDest) * 255);
                    }
                    else
                    {
                        ir = MathHelper.ClampToByte(r * 255);
                        ig = MathHelper.ClampToByte(g * 255);
                        ib = MathHelper.ClampToByte(b * 255);
                    }

                    pixels[index] = unchecked((int)0xFF000000) | (ir << 16)
                                    | (ig << 8) | ib;
                    ++index;
                }

                // Percent of rows done, reported only on multiples of 5. Several rows can round to
                // the same multiple, so a value may be reported more than once.
                progress = (int)((y + 1) * 100d / height);
                if (progress % 5 == 0)
                {
                    UpdateProgress(progress);
                }
            }
        }
    }
}
