using System;
using System.Windows;
using System.Windows.Media;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Imaging;
using System.Windows.Controls;

namespace WP7.Cydemex.Utils
{
    /// <summary>
    /// Singleton dependency object giving you a list of the default fonts in the 
    /// Fonts property
    /// </summary>
    public class FontLogics : DependencyObject
    {
        #region Dependency Properties

        /// <summary>
        /// Defaults to null; the private constructor assigns the collection before any fonts are
        /// added.
        /// </summary>
        public static readonly DependencyProperty FontsProperty = DependencyProperty.Register("Fonts", typeof(ObservableCollection<FontRecord>), typeof(FontLogics), new PropertyMetadata(null));

        /// <summary>
        /// Gets or sets the Fonts property. This dependency property 
        /// holds the available fonts.
        /// </summary>
        public ObservableCollection<FontRecord> Fonts
        {
            get { return (ObservableCollection<FontRecord>)GetValue(FontsProperty); }
            set { SetValue(FontsProperty, value);}
        }

        #endregion

        private static FontLogics _instance;

        public static FontLogics Instance
        {
            get
            {
                // Lazy creation without locking; construction builds DependencyObjects and so
                // belongs on the UI thread.
                if (_instance == null)
                {
                    _instance = new FontLogics();
                }
                return _instance;
            }
        }

        private List<string> _defaultFonts;
        private FontFamily _portableUserInterface;

        /// <summary>
        /// A font that can be used that represents the system font -- If you don't want to use a particular
        /// font, set it to this value
        /// </summary>
        public FontFamily PortableUserInterface
        {
            get
            {
                return _portableUserInterface;
            }
            private set
            {
                _portableUserInterface = value;
            }
        }

        private FontLogics()
        {
            //Add the default fonts
            var defaultFonts = new List<string>
            {
                "Portable User Interface",
                "Arial",
                "Arial Black",
                "Calibri",
                "Comic Sans MS",
                "Courier New",
                "Georgia",
                "Segoe UI",
                "Tahoma",
                "Times New Roman",
                "Trebuchet MS",
                "Verdana",
                "Wingdings"
            };

            // Ordering happens once here, so Fonts is filled in alphabetical order by name.
            var orderedFonts = from font in defaultFonts
                               orderby font ascending
                               select font;

            _defaultFonts = new List<string>();
            foreach (string font in orderedFonts)
            {
                _defaultFonts.Add(font);
            }

            // Must be set before GetFonts, since AddFont adds to this collection.
            Fonts = new ObservableCollection<FontRecord>();

            // Runs inside the constructor, so the instance always has its full font list and
            // PortableUserInterface before first use.
            GetFonts();
        }

        private void AddFont(string familyName)
        {
            //store in our object
            FontFamily fontFamily = new FontFamily(familyName);

            FontRecord fontRecord = new FontRecord();
            fontRecord.FontName = familyName;
            fontRecord.FontFamilyName = familyName;
            fontRecord.FontFamily = fontFamily;
            // Each entry uses the family name as both its display name and its family name.
            Fonts.Add(fontRecord);
        }

        private void GetFonts()
        {
            //Iterate through the default fonts and add them
            _defaultFonts.ForEach((f) =>
            {
                AddFont(f);
            });

            // Single throws if "Portable User Interface" is removed from the default list or added
            // twice.
            PortableUserInterface = (from f in Fonts
                                     where f.FontFamilyName == "Portable User Interface"
                                     select f).Single().FontFamily;
        }

        /// <summary>
        /// Renders the same sample text in the given font and in the fallback font; the font counts
        /// as present only when the pixels differ.
        /// </summary>
        private bool FontExists(FontFamily fontFamily)
        {
            //Create a TextBlock, set the font, set some text
            var textBlock = new TextBlock();
            textBlock.FontFamily = fontFamily;
            textBlock.FontSize = 10;
            textBlock.Text = "cydemex";
            // Layout must be done before rendering, or the bitmap may capture an unmeasured block.
            textBlock.UpdateLayout();

            var fallbackTextBlock = new TextBlock();
            // Reference rendering uses the fallback font at the same size and text, so any
            // difference comes from the font itself.
            fallbackTextBlock.FontFamily = new FontFamily("Portable User Interface");
            fallbackTextBlock.FontSize = 10;
            fallbackTextBlock.Text = "cydemex";
            fallbackTextBlock.UpdateLayout();

            //Create a writeableBitmap and render the newly created TextBlock to it
            WriteableBitmap writeableBitmap = new WriteableBitmap(textBlock, null);

            WriteableBitmap fallbackBitmap = new WriteableBitmap(fallbackTextBlock, null);

            //Compare the results of the WriteableBitmap with the generic font that is
            //provided.  If they are the same, it means the font does not exist (as 
            //we aren't rendering that given font as significantly different than the default

            bool exists = !IsIdentical(writeableBitmap, fallbackBitmap);

            // Frees both bitmaps right away, since this check can make many short-lived bitmaps.
            System.GCHelper.Collect(new object[] { writeableBitmap, fallbackBitmap });

            return exists;
        }

        /// <summary>
        /// Gets whether or not the bitmaps being compared are identical or not
        /// </summary>
        /// <param name="bitmap"></param>
        /// <param name="compareBitmap"></param>
        /// <returns></returns>
        private static bool IsIdentical(WriteableBitmap bitmap, WriteableBitmap compareBitmap)
        {
            bool identical = true;

            // A size mismatch already shows the renderings differ, and it also keeps the pixel
            // loop below within both arrays.
            if( bitmap.PixelWidth != compareBitmap.PixelWidth || 
                bitmap.PixelHeight != compareBitmap.PixelHeight)
            {
                identical = false;
            }
            else
            {
                int[] pixels = bitmap.Pixels;
                int[] comparePixels = compareBitmap.Pixels;

                //note, pixels and comparePixels should be same length, as we did the PixelSize check above
                int len = pixels.Length;

                for(int i = 0; i < len; i++)
                {
                    // Stops at the first differing pixel; identical bitmaps need a full scan.
                    if (pixels[i] != comparePixels[i])
                    {
                        identical = false;
                        break;
                    }
                }
            }

            return identical;
        }
    }
}
