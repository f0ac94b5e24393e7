using System;
using WP7.Cydemex.Imaging;
using WP7.Cydemex.PropertyModel;

namespace WP7.Cydemex.Imaging.Effects
{
    /// <summary>
    /// Selects a specific hue range and keeps it while desaturating the remaining pixels.
    /// </summary>
    [EffectCategoryAttribute(EffectCategory.BlackWhite, true, true)]
    public class ColorSelection : BaseEffect
    {
        /// <summary>
        /// Pre-calculated hue of the selected color.
        /// </summary>
        private double _selectedHue;

        /// <summary>
        /// Pre-calculated hue tolerance.
        /// </summary>
        private double _tolerance;

        /// <summary>
        /// Contrast look-up table.
        /// </summary>
        private byte[] _contrastLut;

        /// <summary>
        /// Copy of the <see cref="Inverse"/> property.
        /// </summary>
        private bool _inverse;

        /// <summary>
        /// Configuration for the <see cref="SelectedColor"/> property.
        /// </summary>
        /// <devdoc>
        /// This configuration must be static because it is used before an instance of
        /// the effect class is initialized (in the user interface).
        /// </devdoc>
        public static ColorPropertyConfiguration SelectedColorConfiguration
        {
            // The default color to keep is pure red. The picker shows it before any effect
            // instance exists.
            get { return new ColorPropertyConfiguration(System.Windows.Media.Color.FromArgb(255, 255, 0, 0)); }
        }

        /// <summary>
        /// Configuration for the <see cref="Tolerance"/> property.
        /// </summary>
        /// <devdoc>
        /// This configuration must be static because it is used before an instance of
        /// the effect class is initialized (in the user interface).
        /// </devdoc>
        public static DoublePropertyConfiguration ToleranceConfiguration
        {
            // The tolerance runs from 0 to 20 with a default of 10. Initialize turns it into a hue
            // distance.
            get { return new DoublePropertyConfiguration(10, 0, 20); }
        }

        /// <summary>
        /// Configuration for the <see cref="Contrast"/> property.
        /// </summary>
        /// <devdoc>
        /// This configuration must be static because it is used before an instance of
        /// the effect class is initialized (in the user interface).
        /// </devdoc>
        public static DoublePropertyConfiguration ContrastConfiguration
        {
            get { return new DoublePropertyConfiguration(50, 0, 100); }
        }

        /// <summary>
        /// Configuration for the <see cref="Inverse"/> property.
        /// </summary>
        /// <devdoc>
        /// This configuration must be static because it is used before an instance of
        /// the effect class is initialized (in the user interface).
        /// </devdoc>
        public static BooleanPropertyConfiguration InverseConfiguration
        {
            get { return new BooleanPropertyConfiguration(false); }
        }

        /// <summary>
        /// <see cref="PropertyConfiguration{T}.DefaultValue"/> of <see cref="SelectedColorConfiguration"/>.
        /// </summary>
        private System.Windows.Media.Color _selectedColorProperty = SelectedColorConfiguration.DefaultValue;

        /// <summary>
        /// <see cref="PropertyConfiguration{T}.DefaultValue"/> of <see cref="Tolerance"/>.
        /// </summary>
        private double _toleranceProperty = ToleranceConfiguration.DefaultValue;

        /// <summary>
        /// <see cref="PropertyConfiguration{T}.DefaultValue"/> of <see cref="Contrast"/>.
        /// </summary>
        private double _contrastProperty = ContrastConfiguration.DefaultValue;

        /// <summary>
        /// <see cref="PropertyConfiguration{T}.DefaultValue"/> of <see cref="Inverse"/>.
        /// </summary>
        private bool _inverseProperty = InverseConfiguration.DefaultValue;

        /// <summary>
        /// Initializes a new instance of the <see cref="ColorSelection"/> class.
        /// </summary>
        public ColorSelection()
            : base()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ColorSelection"/> class.
        /// </summary>
        /// <param name="bitmap">
        /// The bitmap.
        /// </param>
        public ColorSelection(System.Windows.Media.Imaging.WriteableBitmap bitmap)
            : base(bitmap)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ColorSelection"/> class.
        /// </summary>
        /// <param name="master">
        /// The master effect.
        /// </param>
        /// <param name="bitmap">
        /// The bitmap.
        /// </param>
        /// <param name="progressBegin">
        /// The progress begin.
        /// </param>
        /// <param name="progressEnd">
        /// The progress end.
        /// </param>
        internal ColorSelection(BaseEffect master, System.Windows.Media.Imaging.WriteableBitmap bitmap, int progressBegin, int progressEnd)
            : base(master, bitmap, progressBegin, progressEnd)
        {
        }

        /// <summary>
        /// Color to be kept while desaturating the others.
        /// </summary>
        public System.Windows.Media.Color SelectedColor
        {
            get { return this._selectedColorProperty; }
            set { this._selectedColorProperty = SelectedColorConfiguration.FixValue(value); }
        }

        /// <summary>
        /// Color selection tolerance.
        /// </summary>
        public double Tolerance
        {
            get { return this._toleranceProperty; }
            set { this._toleranceProperty = ToleranceConfiguration.FixValue(value); }
        }

        /// <summary>
        /// New contrast of the selected area.
        /// </summary>
        public double Contrast
        {
            get { return this._contrastProperty; }
            set { this._contrastProperty = ContrastConfiguration.FixValue(value); }
        }

        /// <summary>
        /// Specifies whether the selection is inverted.
        /// </summary>
        public bool Inverse
        {
            get { return this._inverseProperty; }
            set { this._inverseProperty = InverseConfiguration.FixValue(value); }
        }

        /// <summary>
        /// Initializes the effect.
        /// </summary>
        protected override void Initialize()
        {
            // Initialize reads the properties once into fields, so Execute works from one fixed
            // set of values. The tolerance becomes a hue distance: the default 10 gives 6 × 10 /
            // 100 × 1.8 = 1.08, and the maximum 20 gives 2.16.
            double s, v, r;
            System.Windows.Media.Color color = SelectedColor;
            /* pre-calculate the selected hue */
            ColorSpaceConverter.RgbToHsv(color.R / 255d, SelectedColor.G / 255d, SelectedColor.B / 255d, out this._selectedHue, out s, out v);

            /* pre-calculate the tolerance */
            this._tolerance = 6 * this.Tolerance / 100 * 1.8;

            /* pre-calculate the contrast look-up table */
            this._contrastLut = new byte[256];
            // A contrast of 0..100 gives a slope of 1..2 around 127, and 0 leaves values
            // unchanged. At the default 50 the slope is 1.5, so input 200 maps to 127 + 73 × 1.5 =
            // 236.5 before clamping.
            r = this.Contrast / 100d;
            for (int i = 0; i < 256; i++)
            {
                this._contrastLut[i] = MathHelper.ClampToByte(((i - 127) * (r + 1)) + 127);
            }

            /* copy parameters */
            this._inverse = this.Inverse;
        }

        /// <summary>
        /// Executes the effect.
        /// </summary>
        protected override void Execute()
        {
            System.Windows.Media.Imaging.WriteableBitmap bitmap = this.Source;
            int[] pixels = bitmap.Pixels;
            int width = bitmap.PixelWidth;
            int height = bitmap.PixelHeight;
            int progress = 0;
            int index = 0;
            int pixel;
            byte r, g, b;
            double rd, gd, bd;
            double h, s, v;
            double hueDelta;
            double t;

            // Cancellation is checked once per row. Rows processed before a cancel stay changed.
            for (int y = 0; y < height && !this.Cancelled; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    /* pre-calculate color components */
                    pixel = pixels[index];
                    // Pixels are packed ARGB. Each byte cast keeps only the low 8 bits of the
                    // shifted value, so the alpha byte is never read.
                    r = (byte)(pixel >> 16);
                    g = (byte)(pixel >> 8);
                    b = (byte)pixel;

                    /* pre-calculate RGB --> HSV */
                    rd = r / 255d;
                    gd = g / 255d;
                    bd = b / 255d;
                    ColorSpaceConverter.RgbToHsv(rd, gd, bd, out h, out s, out v);

                    /* pre-calculate initial t */
                    hueDelta = Math.Abs(this._selectedHue - h);
                    if (hueDelta < 0)
                    {
                        hueDelta = -hueDelta;
                    }
                    // The wrap at 3 treats hue as a circle of length 6, so larger distances are
                    // measured the other way round. Hues 0.5 and 5.5 are 1 apart, not 5.
                    if (hueDelta > 3)
                    {
                        hueDelta = 6 - hueDelta;
                    }
                    // t is 0 at the selected hue, rises quadratically and reaches 1 at the
                    // tolerance. With a tolerance of 1.08, a distance of 0.54 gives t = 0.25. At
                    // tolerance 0 the first branch always applies, so the division never sees a
                    // zero divisor.
                    t = (hueDelta >= this._tolerance) ? 1 : ((hueDelta * hueDelta) / (this._tolerance * this._tolerance));

                    /* pre-calculate inverse */
                    if (this._inverse)
                    {
                        // When inverted, pixels near the selected hue are grayed and all others
                        // keep their color.
                        t = 1 - t;
                    }

                    /* pre-calculate grayscale image */
                    v = ((0.114 * b) + (0.587 * g) + (0.299 * r)) * t;

                    /* calculate new color */
                    t = 1d - t;
                    // t now holds 1 - t, so each channel is original × (1 - t) + gray × t using
                    // the earlier t. That gives the original color where t was 0 and full gray
                    // where it was 1. The contrast table is applied to every output pixel, kept or
                    // grayed.
                    r = this._contrastLut[MathHelper.ClampToByte(r * t + v)];
                    g = this._contrastLut[MathHelper.ClampToByte(g * t + v)];
                    b = this._contrastLut[MathHelper.ClampToByte(b * t + v)];

                    /* assign new color */
                    pixels[index] = unchecked((int)0xFF000000) | (r << 16) | (g << 8) | b;

                    index++;
                }
                // This is the integer percent of rows done, reported only on multiples of 5. Short
                // images skip some steps, and several rows can report the same value. The last row
                // always yields 100.
                progress = (((y + 1) * 100) / height);
                if (progress % 5 == 0)
                {
                    this.UpdateProgress(progress);
                }
            }
        }
    }
}
