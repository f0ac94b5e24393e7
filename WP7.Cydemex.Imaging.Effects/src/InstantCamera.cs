using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using WP7.Cydemex.Imaging;
using WP7.Cydemex.PropertyModel;

namespace WP7.Cydemex.Imaging.Effects
{
    /// <summary>
    /// Simulates an instant camera look by adding a vignette, making the image square and adding text to
    /// the bottom.
    /// </summary>
    [EffectCategoryAttribute(EffectCategory.Unknown, true, false)]
    public class InstantCamera : BaseEffect
    {
        /// <summary>
        /// Defines the font of the Instant Camera effect.
        /// </summary>
        public enum FontFamilyType
        {
            Scribble,

            Sweetie,

            Angelina,

            Handwriting,
        }

        /// <summary>
        /// Configuration for the <see cref="FontFamily"/> property.
        /// </summary>
        /// <devdoc>
        /// This configuration must be static because it is used before an instance of
        /// the effect class is initialized (in the user interface).
        /// </devdoc>
        public static EnumPropertyConfiguration<FontFamilyType> FontFamilyConfiguration
        {
            get { return new EnumPropertyConfiguration<FontFamilyType>(FontFamilyType.Scribble); }
        }

        /// <summary>
        /// Configuration for the <see cref="Text"/> property.
        /// </summary>
        /// <devdoc>
        /// This configuration must be static because it is used before an instance of
        /// the effect class is initialized (in the user interface).
        /// </devdoc>
        public static StringPropertyConfiguration TextConfiguration
        {
            get { return new StringPropertyConfiguration(""); }
        }

        /// <summary>
        /// Stores the square version of the bitmap.
        /// </summary>
        private System.Windows.Media.Imaging.WriteableBitmap _croppedBitmap;

        /// <summary>
        /// <see cref="PropertyConfiguration{T}.DefaultValue"/> of <see cref="FontFamily"/>.
        /// </summary>
        private FontFamilyType _fontFamilyProperty = FontFamilyConfiguration.DefaultValue;

        /// <summary>
        /// <see cref="PropertyConfiguration{T}.DefaultValue"/> of <see cref="Text"/>.
        /// </summary>
        private string _textProperty = TextConfiguration.DefaultValue;

        /// <summary>
        /// Initializes a new instance of the <see cref="InstantCamera"/> class.
        /// </summary>
        public InstantCamera()
            : base()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="InstantCamera"/> class.
        /// </summary>
        /// <param name="bitmap">
        /// The bitmap.
        /// </param>
        public InstantCamera(System.Windows.Media.Imaging.WriteableBitmap bitmap)
            : base(bitmap)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="InstantCamera"/> class.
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
        internal InstantCamera(BaseEffect master, System.Windows.Media.Imaging.WriteableBitmap bitmap, int progressBegin, int progressEnd)
            : base(master, bitmap, progressBegin, progressEnd)
        {
        }

        /// <summary>
        /// Text's font family.
        /// </summary>
        public FontFamilyType FontFamily
        {
            get { return this._fontFamilyProperty; }
            set { this._fontFamilyProperty = FontFamilyConfiguration.FixValue(value); }
        }

        /// <summary>
        /// Text to be added to the bottom of the image. Will be cut if the text is too long.
        /// </summary>
        public string Text
        {
            get { return this._textProperty; }
            set { this._textProperty = TextConfiguration.FixValue(value); }
        }

        /// <summary>
        /// Initializes the effect.
        /// </summary>
        protected override void Initialize()
        {
            /* create square image */
            int size = Math.Min(this.SourceWidth, this.SourceHeight);
            // This crops the centered square. An 800 × 600 source gives size 600 with the crop
            // starting at (100, 0).
            this._croppedBitmap = BitmapOps.Crop(this.Source, (this.SourceWidth - size) / 2, (this.SourceHeight - size) / 2, size, size);
            // Source is replaced by a larger white canvas, 110% wide and 130% tall: 660 × 780 for
            // size 600. The extra height at the bottom holds the caption, and Execute works on
            // this canvas rather than the photo.
            this.Source = new System.Windows.Media.Imaging.WriteableBitmap(size * 110 / 100, size * 130 / 100);
            System.Windows.Media.Imaging.WriteableBitmapExtension.Fill(this.Source, Colors.White);
        }

        /// <summary>
        /// Executes the effect.
        /// </summary>
        protected override void Execute()
        {
            /* retrieve current bitmap */
            System.Windows.Media.Imaging.WriteableBitmap bitmap = this.Source;
            int[] pixels = bitmap.Pixels;
            int width = bitmap.PixelWidth;
            int height = bitmap.PixelHeight;
            int progress = 0;

            /* apply vignette */
            this.UpdateProgress(1);
            // The vignette runs on the white canvas before the photo is copied in, so it shades
            // only the frame. Its progress fills 1..50.
            Vignette vignetteEffect = new Vignette(this, bitmap, 1, 50)
            {
                Color = System.Windows.Media.Color.FromArgb(255, 230, 230, 230),
                IsProportional = false,
                Smoothness = 100,
                Radius = 0
            };
            vignetteEffect.Apply();

            /* insert cropped image */
            int croppedIndex = 0;
            int index;
            int bitmapWidth = this._croppedBitmap.PixelWidth;
            int bitmapHeight = this._croppedBitmap.PixelHeight;
            int[] croppedPixels;
            // The photo sits 5% of the canvas size from the top-left corner: (33, 39) on a 660 ×
            // 780 canvas. That leaves 141 rows below it for the text.
            int x = width * 5 / 100;
            int y = height * 5 / 100;
            croppedPixels = this._croppedBitmap.Pixels;
            for (int i = 0; i < bitmapHeight && !this.Cancelled; i++)
            {
                // Rows are copied one at a time. Each starts at its row's first index and runs for
                // bitmapWidth entries.
                index = PixelOps.GetPixelPosition(width, height, x, y + i);
                for (int j = 0; j < bitmapWidth; j++)
                {
                    /* assign pixel */
                    pixels[index] = croppedPixels[croppedIndex];

                    /* increment indices */
                    croppedIndex++;
                    index++;
                }
                progress = (int)(((i + 1) * 50d) / bitmapHeight + 50);
                if (progress % 5 == 0)
                {
                    this.UpdateProgress(progress);
                }
            }

            // Values are read into locals here, so the closure below does not read the effect's
            // properties.
            FontFamilyType fontFamily = this.FontFamily;
            // The font size is 12% of the canvas height, integer-divided, then scaled by 72/96. A
            // height of 780 gives 93 × 0.75 = 69.75.
            double fontSize = height * 12 / 100 / 96d * 72;
            string text = this.Text;
            // The TextBlock is a Silverlight UI element and is rendered into the bitmap, so this
            // part runs through CrossThreadContext.
            this.CrossThreadContext(() =>
            {
                TextBlock textBlock = new TextBlock();
                switch (fontFamily)
                {
                    case FontFamilyType.Scribble:
                        // Each font is loaded from an embedded resource. The FontFamily name must
                        // match the family name inside that file.
                        textBlock.FontSource = new System.Windows.Documents.FontSource(this.GetType().Assembly.GetManifestResourceStream("WP7.Cydemex.Imaging.Effects.Resources.Fonts.SF Scribbled Sans.ttf"));
                        textBlock.FontFamily = new System.Windows.Media.FontFamily("SF Scribbled Sans");
                        break;
                    case FontFamilyType.Sweetie:
                        textBlock.FontSource = new System.Windows.Documents.FontSource(this.GetType().Assembly.GetManifestResourceStream("WP7.Cydemex.Imaging.Effects.Resources.Fonts.Sweetie Pie.ttf"));
                        textBlock.FontFamily = new System.Windows.Media.FontFamily("Sweetie Pie");
                        break;
                    case FontFamilyType.Angelina:
                        textBlock.FontSource = new System.Windows.Documents.FontSource(this.GetType().Assembly.GetManifestResourceStream("WP7.Cydemex.Imaging.Effects.Resources.Fonts.Angelina.ttf"));
                        textBlock.FontFamily = new System.Windows.Media.FontFamily("Angelina");
                        break;
                    case FontFamilyType.Handwriting:
                        textBlock.FontSource = new System.Windows.Documents.FontSource(this.GetType().Assembly.GetManifestResourceStream("WP7.Cydemex.Imaging.Effects.Resources.Fonts.Circ Handwriting.ttf"));
                        textBlock.FontFamily = new System.Windows.Media.FontFamily("Circ Handwriting");
                        break;
                    default:
                        // Only the four listed fonts are handled; any other value throws.
                        throw new InvalidOperationException();
                }
                textBlock.FontSize = fontSize;
                textBlock.Text = text;
                TranslateTransform transform = new TranslateTransform();
                // The text is centered horizontally. Its top sits 1.2 text heights above the
                // bottom edge, leaving 0.2 of a line as a margin.
                transform.X = width / 2d - textBlock.ActualWidth / 2;
                transform.Y = height - textBlock.ActualHeight * 1.2;
                bitmap.Render(textBlock, transform);
            });

            GCHelper.Collect(this._croppedBitmap);
        }
    }
}
