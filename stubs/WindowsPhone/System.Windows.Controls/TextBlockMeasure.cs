// Stand-in of Silverlight for Windows Phone: a TextBlock measures its text through SkiaSharp; fonts come from files, names or a FontSource.
using System.IO;
using System.Windows.Documents;
using SkiaSharp;

namespace System.Windows.Controls
{
    public partial class TextBlock
    {
        public FontSource FontSource { get; set; }

        /// <summary>
        /// Width where it is set, else the widest line of the text.
        /// </summary>
        public override double ActualWidth
        {
            get
            {
                if (!double.IsNaN(Width))
                {
                    return Width;
                }

                double widest = 0;

                using (SKFont font = CreateFont())
                {
                    foreach (string line in Lines)
                    {
                        widest = Math.Max(widest, font.MeasureText(line));
                    }
                }

                return widest;
            }
        }

        /// <summary>
        /// Height where it is set, else one line spacing per line of text.
        /// </summary>
        public override double ActualHeight
        {
            get
            {
                if (!double.IsNaN(Height))
                {
                    return Height;
                }

                using (SKFont font = CreateFont())
                {
                    return font.Spacing * Lines.Length;
                }
            }
        }

        internal string[] Lines
        {
            get { return (Text ?? string.Empty).Replace("\r\n", "\n").Split('\n'); }
        }

        /// <summary>
        /// The typeface from FontSource, a "file.ttf#Name" path or a family name, else SkiaSharp's
        /// default; a weight or slant the typeface lacks is synthesized.
        /// </summary>
        internal SKFont CreateFont()
        {
            int weight = FontWeight.Weight > 0 ? FontWeight.Weight : 400;
            SKFontStyle style = new SKFontStyle(weight, (int)SKFontStyleWidth.Normal, FontStyle.IsItalic ? SKFontStyleSlant.Italic : SKFontStyleSlant.Upright);
            SKTypeface typeface = FontSource != null ? FontSource.Typeface : null;
            string family = FontFamily != null ? FontFamily.Source : null;

            if (typeface == null && !string.IsNullOrEmpty(family))
            {
                int hash = family.IndexOf('#');
                string file = hash >= 0 ? family.Substring(0, hash) : family;

                if (File.Exists(file))
                {
                    typeface = SKTypeface.FromFile(file);
                }

                if (typeface == null)
                {
                    typeface = SKFontManager.Default.MatchFamily(hash >= 0 ? family.Substring(hash + 1) : family, style);
                }
            }

            if (typeface == null)
            {
                typeface = SKTypeface.FromFamilyName(null, style);
            }

            SKFont font = new SKFont(typeface, (float)FontSize);
            font.Edging = SKFontEdging.Antialias;
            font.Embolden = weight >= 600 && typeface.FontWeight < 600;
            font.SkewX = FontStyle.IsItalic && typeface.FontSlant == SKFontStyleSlant.Upright ? -0.25f : 0f;
            return font;
        }
    }
}

namespace System.Windows.Documents
{
    /// <summary>
    /// A font read from a stream (an embedded .ttf); a stream that holds no font gives no typeface.
    /// </summary>
    public class FontSource
    {
        public FontSource(Stream stream)
        {
            Typeface = SKTypeface.FromStream(stream);
        }

        internal SKTypeface Typeface { get; private set; }
    }
}
