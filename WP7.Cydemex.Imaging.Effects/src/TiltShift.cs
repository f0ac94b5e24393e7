/*
 * Simulates a tilt-shift look. A horizontal band around CenterY keeps the original pixels, rows
 * farther away blend toward a Gaussian-blurred copy, and a saturation matrix is applied to every
 * pixel. Initialize turns the settings into pixel distances and nine color-matrix coefficients.
 * Execute keeps a copy of the original pixels, runs GaussianBlur on the bitmap, then mixes the two
 * per row by distance from the centre line before applying the matrix. Progress runs from 1 to 80
 * during the blur and from 80 to 100 during the mix.
 */
using System.Windows.Media.Imaging;
using WP7.Cydemex.Imaging;
using System;
using WP7.Cydemex.PropertyModel;
using WP7.Cydemex.Imaging.Effects;

namespace WP7.Cydemex.Imaging.Effects
{
    [EffectCategory(EffectCategory.SpecialEffects)]
    public class TiltShift : BaseEffect
    {
        /// <summary>
        /// The centre row and the band distances, all in pixels, are set by Initialize.
        /// </summary>
        private double _centerY;
        private double _radius;
        private double _smoothness;
        /// <summary>
        /// Coefficients of the saturation matrix. The first letter names the output channel and the
        /// second names the input channel it weighs.
        /// </summary>
        private double _rr, _rg, _rb, _gr, _gg, _gb, _br, _bg, _bb;

        #region Configurations
        public static DoublePropertyConfiguration CenterYConfiguration
        {
            get { return new DoublePropertyConfiguration(0.5, 0, 1); }
        }

        public static DoublePropertyConfiguration RadiusConfiguration
        {
            get { return new DoublePropertyConfiguration(25, 0, 50); }
        }

        public static DoublePropertyConfiguration SmoothnessConfiguration
        {
            get { return new DoublePropertyConfiguration(25, 0, 50); }
        }

        public static DoublePropertyConfiguration BlurConfiguration
        {
            get { return new DoublePropertyConfiguration(10, 0, 20); }
        }

        public static DoublePropertyConfiguration SaturationConfiguration
        {
            get { return new DoublePropertyConfiguration(50, 0, 150); }
        }
        #endregion

        #region Properties
        private double _centerYProperty = CenterYConfiguration.DefaultValue;
        public double CenterY
        {
            get { return _centerYProperty; }
            set { _centerYProperty = CenterYConfiguration.FixValue(value); }
        }

        private double _radiusProperty = RadiusConfiguration.DefaultValue;
        public double Radius
        {
            get { return _radiusProperty; }
            set { _radiusProperty = RadiusConfiguration.FixValue(value); }
        }

        private double _smoothnessProperty = SmoothnessConfiguration.DefaultValue;
        public double Smoothness
        {
            get { return _smoothnessProperty; }
            set { _smoothnessProperty = SmoothnessConfiguration.FixValue(value); }
        }

        private double _blurProperty = BlurConfiguration.DefaultValue;
        public double Blur
        {
            get { return _blurProperty; }
            set { _blurProperty = BlurConfiguration.FixValue(value); }
        }

        private double _saturationProperty = SaturationConfiguration.DefaultValue;
        public double Saturation
        {
            get { return _saturationProperty; }
            set { _saturationProperty = SaturationConfiguration.FixValue(value); }
        }
        #endregion
        
        public TiltShift()
            : base()
        {
        }

        public TiltShift(WriteableBitmap bitmap)
            : base(bitmap)
        {
        }

        internal TiltShift(BaseEffect master, WriteableBitmap bitmap, int progressBegin, int progressEnd)
            : base(master, bitmap, progressBegin, progressEnd)
        {
        }

        protected override void Initialize()
        {
            _centerY = CenterY * SourceHeight;
            // Radius and Smoothness are percentages of half the height. On a 600-pixel-high source
            // the defaults of 25 each give 75 pixels, and CenterY 0.5 puts the centre at row 300.
            _radius = Radius / 200d * SourceHeight;
            _smoothness = Smoothness / 200d * SourceHeight;

            var cm = new ColorMatrix();
            // Saturation is offset by 100, so 0 becomes factor 1 and the default of 50 gives 1.5.
            cm.SetSaturation((Saturation + 100) / 100, ColorMatrix.Order.MatrixFirst);

            _rr = cm[0, 0];
            // Output red weighs red, green and blue by cm[0, 0], cm[1, 0] and cm[2, 0]. The other
            // channels follow the same column-then-row order.
            _rg = cm[1, 0];
            _rb = cm[2, 0];
            _gr = cm[0, 1];
            _gg = cm[1, 1];
            _gb = cm[2, 1];
            _br = cm[0, 2];
            _bg = cm[1, 2];
            _bb = cm[2, 2];
        }
        
        protected override void Execute()
        {
            var bitmap = Source;

            //local data
            var pixels = bitmap.Pixels;
            int width = bitmap.PixelWidth;
            int height = bitmap.PixelHeight;

            int progress;
            int x, y, p;
            int cr, cg, cb, r, g, b;
            double off;
            
            // The copy is taken before the blur runs, so srcPixels keeps the pre-blur values while
            // pixels is read afterwards.
            var srcPixels = (int[])pixels.Clone();

            //blur
            UpdateProgress(1);

            var blur = new GaussianBlur(this, bitmap, 1, 80);
            blur.Radius = Blur.Round();
            blur.Apply();

            p = 0;
            for (y = 0; y < height && !Cancelled; ++y)
            {
                // Distance of this row from the centre line, the same for every pixel in the row.
                off = Math.Abs(_centerY - y);

                x = 0;
                while (x < width)
                {
                    //local pixels
                    cb = srcPixels[p];
                    r = (byte)(cb >> 16);
                    g = (byte)(cb >> 8);
                    b = (byte)cb;

                    //global pixels
                    cb = pixels[p];
                    cr = (byte)(cb >> 16);
                    cg = (byte)(cb >> 8);
                    cb = (byte)cb;

                    //compute
                    if(off > _radius)
                    {
                        // Rows past the band fade toward the blurred value over _smoothness
                        // pixels. In the 75/75 example, a row 112.5 from the centre gets weight
                        // 0.5, and at 150 or more it is fully blurred.
                        var dist = MathHelper.Clamp((off - _radius) / _smoothness, 0, 1);
                        r = (byte)MathHelper.Lerp(r, cr, dist);
                        g = (byte)MathHelper.Lerp(g, cg, dist);
                        b = (byte)MathHelper.Lerp(b, cb, dist);
                    }

                    // The saturation matrix is applied to every pixel, inside the sharp band as
                    // well.
                    cr = MathHelper.ClampToByte(r * _rr + g * _rg + b * _rb);
                    cg = MathHelper.ClampToByte(r * _gr + g * _gg + b * _gb);
                    cb = MathHelper.ClampToByte(r * _br + g * _bg + b * _bb);

                    //store result
                    pixels[p] = unchecked((int)0xff000000 | (cr << 16) | (cg << 8) | (cb));

                    ++x;
                    ++p;
                }

                //update progress
                progress = (int)(((y + 1) * 20.0) / height + 80.0);
                if ((progress % 5) == 0)
                {
                    UpdateProgress(progress);
                }
            }

            GCHelper.Collect(srcPixels);
        }
    }
}
