/*
 * Holds the user's watermark settings, serialisable through DataContract, and draws the watermark
 * text into a bitmap. The constructor sets the defaults: white, normal-weight text at 10 percent
 * size and full opacity, placed bottom right and off for saving and sharing. Text starts empty, so
 * Render draws nothing until text is set. Render turns the settings into a TextBlock sized and
 * placed relative to the bitmap and draws it in place, and Clone gives an independent copy.
 */
using System;
using System.Linq;
using System.Windows.Media;
using System.Windows;
using WP7.Cydemex.Utils;
using System.Windows.Media.Imaging;
using WP7.Cydemex.Controls;
using System.Xml.Serialization;
using System.Windows.Resources;
using WP7.Cydemex.Sharing;
using WP7.Cydemex.Imaging;
using System.Windows.Controls;
using WP7.Cydemex.UI.Controls;
using System.Runtime.Serialization;

namespace WP7.Cydemex.UI
{
    [DataContract]
    public class Watermark
    {
        public Watermark()
        {
            EnableOnSave = false;
            EnableOnShare = false;
            Text = string.Empty;

            FontFamilyName = FontLogics.Instance.PortableUserInterface.Source;
            // Percentage of the bitmap's shorter side that Render turns into the font size.
            FontSizeInPercent = 10;
            Bold = false;
            Italic = false;
            FontColor = Colors.White;
            // Stored as a percentage; Render divides it by 100 to get the TextBlock opacity.
            Opacity = 100;

            VerticalAlignment = System.Windows.VerticalAlignment.Bottom;
            HorizontalAlignment = System.Windows.HorizontalAlignment.Right;
        }

        [DataMember]
        public bool EnableOnSave { get; set; }
        [DataMember]
        public bool EnableOnShare { get; set; }

        #region Text
        [DataMember]
        public string Text { get; set; }
        #endregion

        #region FontFamilyName
        [DataMember]
        public string FontFamilyName { get; set; }
        #endregion

        #region FontSizeInPercent
        [DataMember]
        public double FontSizeInPercent { get; set; }
        #endregion

        #region Bold
        [DataMember]
        public bool Bold { get; set; }
        #endregion

        #region Italic
        [DataMember]
        public bool Italic { get; set; }
        #endregion

        #region FontColor
        [DataMember]
        public Color FontColor { get; set; }
        #endregion

        #region Opacity
        [DataMember]
        public double Opacity { get; set; }
        #endregion

        #region VerticalAlignment
        [DataMember]
        public VerticalAlignment VerticalAlignment { get; set; }
        #endregion

        #region HorizontalAlignment
        [DataMember]
        public HorizontalAlignment HorizontalAlignment { get; set; }
        #endregion

        /// <summary>
        /// Changes the pixels of the bitmap it is given, and does nothing when Text is null or
        /// empty.
        /// </summary>
        public void Render(WriteableBitmap bitmap)
        {
            if (!string.IsNullOrEmpty(Text))
            {
                var tb = new TextBlock();
                tb.Text = Text;
                tb.FontFamily = new FontFamily(FontFamilyName);
                // Takes FontSizeInPercent of the shorter side in pixels, then scales it by 72/96.
                // Example: an 800×600 bitmap at 10 percent gives 600 × 10 / 100 = 60, and 60 / 96
                // × 72 = 45.
                tb.FontSize = Math.Min(bitmap.PixelWidth, bitmap.PixelHeight) * FontSizeInPercent / 100.0 / 96 * 72;
                tb.Foreground = new SolidColorBrush(FontColor);
                tb.FontWeight = Bold ? FontWeights.Bold : FontWeights.Normal;
                tb.FontStyle = Italic ? FontStyles.Italic : FontStyles.Normal;

                tb.Opacity = Opacity / 100.0;

                var offset = new TranslateTransform();

                switch (VerticalAlignment)
                {
                    case VerticalAlignment.Top:
                        offset.Y = bitmap.PixelHeight * 2 / 100.0; // skip top
                        break;
                    case VerticalAlignment.Center:
                        offset.Y = bitmap.PixelHeight / 2.0 - tb.ActualHeight / 2;
                        break;
                    case VerticalAlignment.Bottom:
                        // On a 600-pixel-high bitmap this leaves a 2 percent margin of 12 pixels:
                        // Y = 600 − text height − 12.
                        offset.Y = bitmap.PixelHeight - tb.ActualHeight - bitmap.PixelHeight * 2 /100.0; // skip bottom
                        break;
                    case VerticalAlignment.Stretch:
                    // Stretch and any other value leave Y at 0, which puts the text at the very
                    // top with no margin.
                    default:
                        // Not supported
                        break;
                }
                switch (HorizontalAlignment)
                {
                    case HorizontalAlignment.Left:
                        offset.X = bitmap.PixelWidth * 3 / 100.0; // skip left;
                        break;
                    case HorizontalAlignment.Center:
                        offset.X = bitmap.PixelWidth / 2.0 - tb.ActualWidth / 2;
                        break;
                    case HorizontalAlignment.Right:
                        // On an 800-pixel-wide bitmap this leaves a 3 percent margin of 24 pixels:
                        // X = 800 − text width − 24.
                        offset.X = bitmap.PixelWidth - tb.ActualWidth - bitmap.PixelWidth * 3 / 100.0; // skip right;
                        break;
                    case HorizontalAlignment.Stretch:
                    // Stretch and any other value leave X at 0, which puts the text at the left
                    // edge with no margin.
                    default:
                        // Not supported
                        break;
                }
                // WriteableBitmap.Render only queues the element; Invalidate is what writes the
                // text into the pixel buffer.
                bitmap.Render(tb, offset);
                bitmap.Invalidate();
            }
        }

        /// <summary>
        /// Every property is a value type or a string, so changing settings on the copy leaves this
        /// instance unchanged.
        /// </summary>
        public Watermark Clone()
        {
            return (Watermark)MemberwiseClone();
        }

    }
}
