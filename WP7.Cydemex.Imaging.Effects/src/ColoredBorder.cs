/*
 * Paints a solid frame of one color over the outer edge of the source bitmap and leaves the
 * interior pixels untouched. Initialize turns the Color and Thickness properties into the packed
 * _color value and a band width in pixels. Execute then walks the pixel array row by row and
 * overwrites each pixel that falls inside that band.
 */
using System.Windows;
using System.Windows.Media.Imaging;
using WP7.Cydemex.Imaging;
using System;
using WP7.Cydemex.PropertyModel;
using WP7.Cydemex.Imaging.Effects;
using System.Windows.Media;

namespace WP7.Cydemex.Imaging.Effects
{
    [EffectCategory(EffectCategory.Artistic)]
    public class ColoredBorder : BaseEffect
    {
        /// <summary>
        /// Band width in pixels, worked out from the shorter side. Initialize sets it and Execute
        /// reads it, so Initialize has to run first.
        /// </summary>
        private int _thickness;
        private int _color;

        #region Configurations
        public static DoublePropertyConfiguration ThicknessConfiguration
        {
            get { return new DoublePropertyConfiguration(5, 0, 20); }
        }

        public static ColorPropertyConfiguration ColorConfiguration
        {
            get { return new ColorPropertyConfiguration(Color.FromArgb(0xff, 0xff, 0xff, 0xff)); }
        }
        #endregion

        #region Properties
        private double _thicknessProperty = ThicknessConfiguration.DefaultValue;
        public double Thickness
        {
            get { return _thicknessProperty; }
            set { _thicknessProperty = ThicknessConfiguration.FixValue(value); }
        }

        private Color _colorProperty = ColorConfiguration.DefaultValue;
        public Color Color
        {
            get { return _colorProperty; }
            set { _colorProperty = ColorConfiguration.FixValue(value); }
        }
        #endregion
        
        public ColoredBorder()
            : base()
        {
        }

        public ColoredBorder(WriteableBitmap bitmap)
            : base(bitmap)
        {
        }

        internal ColoredBorder(BaseEffect master, WriteableBitmap bitmap, int progressBegin, int progressEnd)
            : base(master, bitmap, progressBegin, progressEnd)
        {
        }

        protected override void Initialize()
        {
            _color = Color.ToInt32();
            // Thickness is a percent of the shorter side. An 800 by 600 source at Thickness 5
            // gives 600 * 5 / 100 = 30 pixels on every side.
            _thickness = MathHelper.Round(Math.Min(SourceWidth, SourceHeight) * Thickness / 100);
        }

        protected override void Execute()
        {
            var bitmap = Source;

            //local data
            var pixels = bitmap.Pixels;
            int width = bitmap.PixelWidth;
            int height = bitmap.PixelHeight;

            int x, y, p, inHeight, inWidth;
            int progress = 0;

            //begin
            if (_thickness == 0)
            {
                // With a zero band nothing is painted and no progress is reported at all.
                return;
            }

            //some variables before to cache
            inHeight = height - _thickness;
            // Columns from inWidth onward and rows from inHeight onward form the right and bottom
            // bands.
            inWidth = width - _thickness;

            //per pixel for global
            p = 0;
            for (y = 0; y < height && !Cancelled; ++y)
            {
                x = 0;
                while (x < width)
                {
                    // Each band is _thickness pixels wide. With 30 px on 800 wide, columns 0..29 and
                    // 770..799 are painted.
                    if (x < _thickness || x >= inWidth ||
                        y < _thickness || y >= inHeight)
                    {
                        pixels[p] = _color;
                    }

                    ++x;
                    ++p;
                }

                //update progress
                progress = (int)(((y + 1) * 100.0) / height);
                if ((progress % 5) == 0)
                {
                    UpdateProgress(progress);
                }
            }
        }
    }
}
