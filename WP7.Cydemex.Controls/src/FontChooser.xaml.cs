/*
 * Lets the user pick a font from the shared font list, which is bound as the data context, and
 * exposes the choice as a FontFamily with the portable interface font as fallback; each selection
 * change raises SelectedFontChanged.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using WP7.Cydemex.Utils;

namespace WP7.Cydemex.Controls
{
    public partial class FontChooser : UserControl
    {
        public FontChooser()
        {
            InitializeComponent();
            DataContext = FontLogics.Instance.Fonts;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// With nothing selected, the getter returns the portable interface font.
        /// </summary>
        public System.Windows.Media.FontFamily SelectedFontFamily
        {
            get
            {
                if (FontList.SelectedItem != null)
                {
                    FontRecord fontRecord = (FontRecord)FontList.SelectedItem;

                    return fontRecord.FontFamily;
                }

                return FontLogics.Instance.PortableUserInterface;
            }
            set
            {
                // A null value leaves the selection unchanged.
                if (value != null)
                {
                    // Fonts are matched by string form, not reference; an unknown name selects the
                    // portable interface font, and Single throws unless exactly one record
                    // matches.
                    if (FontLogics.Instance.Fonts.Where(f => f.FontFamily.ToString() == value.ToString()).Count() > 0)
                        FontList.SelectedItem = FontLogics.Instance.Fonts.Where(f => f.FontFamily.ToString() == value.ToString()).Single();
                    else
                        FontList.SelectedItem = FontLogics.Instance.Fonts.Single(f => f.FontFamily == FontLogics.Instance.PortableUserInterface);
                }
            }
        }

        public event EventHandler<EventArgs<FontFamily>> SelectedFontChanged;

        private void FontList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (SelectedFontChanged != null)
            {
                EventArgs<FontFamily> args = new EventArgs<FontFamily>();
                // Read through the getter, so a cleared selection reports the fallback font.
                args.DataObject = SelectedFontFamily;
                SelectedFontChanged(this, args);
            }
        }
    }
}
