/*
 * Produces a grainy grayscale infrared look by chaining two sub-effects over the same bitmap and
 * then mixing their results with random noise. Execute first runs a BlackAndWhite pass with fixed
 * channel balances, copies the pixels, and runs a BoxBlur sized by Smoothness. It then sets each
 * pixel to the mean of its unblurred copy and its blurred value, plus noise. Progress is split
 * across the steps: 1 to 20 for the grayscale pass, 20 to 80 for the blur, and 80 to 100 for the
 * final loop.
 */
using System.Windows.Media.Imaging;
using WP7.Cydemex.Imaging;
using System;
using WP7.Cydemex.PropertyModel;
using WP7.Cydemex.Imaging.Effects;

namespace WP7.Cydemex.Imaging.Effects
{
    [EffectCategory(EffectCategory.SpecialEffects)]
    public class InfraredFilm : BaseEffect
    {
        /// <summary>
        /// Half-width of the noise range, derived from NoiseIntensity by Initialize.
        /// </summary>
        private int _noiseIntensity;

        #region Configurations
        public static Int32PropertyConfiguration SmoothnessConfiguration
        {
            get { return new Int32PropertyConfiguration(1, 0, 15); }
        }

        public static DoublePropertyConfiguration NoiseIntensityConfiguration
        {
            get { return new DoublePropertyConfiguration(10, 0, 20); }
        }
        
        public static Int32PropertyConfiguration SeedConfiguration
        {
            get { return new Int32PropertyConfiguration(0); }
        }
        #endregion

        #region Properties
        private int _smoothnessProperty = SmoothnessConfiguration.DefaultValue;
        public int Smoothness
        {
            get { return _smoothnessProperty; }
            set { _smoothnessProperty = SmoothnessConfiguration.FixValue(value); }
        }

        private double _noiseIntensityProperty = NoiseIntensityConfiguration.DefaultValue;
        public double NoiseIntensity
        {
            get { return _noiseIntensityProperty; }
            set { _noiseIntensityProperty = NoiseIntensityConfiguration.FixValue(value); }
        }

        private int _seedProperty = SeedConfiguration.DefaultValue;
        public int Seed
        {
            get { return _seedProperty; }
            set { _seedProperty = SeedConfiguration.FixValue(value); }
        }
        #endregion
        
        public InfraredFilm()
            : base()
        {
        }

        public InfraredFilm(WriteableBitmap bitmap)
            : base(bitmap)
        {
        }

        internal InfraredFilm(BaseEffect master, WriteableBitmap bitmap, int progressBegin, int progressEnd)
            : base(master, bitmap, progressBegin, progressEnd)
        {
        }

        protected override void Initialize()
        {
            // NoiseIntensity is read as a percent of 127 and truncated, so the default of 10 gives
            // 12.7, stored as 12.
            _noiseIntensity = (int)((NoiseIntensity / 100) * 127);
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
            
            UpdateProgress(1);

            var bw = new BlackAndWhite(this, bitmap, 1, 20);
            bw.RedBalance = -70;
            bw.GreenBalance = 200;
            bw.BlueBalance = -30;
            bw.Apply();

            // The copy is taken after the grayscale pass and before the blur. srcPixels therefore
            // holds the grayscale pixels as they were before the blur, while pixels is handed to
            // the blur.
            var srcPixels = (int[])pixels.Clone();

            var blur = new BoxBlur(this, bitmap, 20, 80);
            blur.Radius = MathHelper.Round(Smoothness);
            blur.Apply();

            p = 0;
            // A fixed Seed gives the same grain pattern on every run over an image of the same
            // size.
            var random = new Random(Seed);
            for (y = 0; y < height && !Cancelled; ++y)
            {
                x = 0;
                while (x < width)
                {
                    //sample copy
                    int pc = srcPixels[p];
                    byte cr = (byte)pc;

                    //destination
                    int p0 = pixels[p];
                    // Only the lowest byte (blue) of each pixel is read, from both arrays.
                    byte p0r = (byte)p0;

                    //compute
                    cr = MathHelper.ClampToByte(((cr + p0r) >> 1) + random.Next(-_noiseIntensity, _noiseIntensity));

                    //store result
                    pixels[p] = unchecked((int)0xff000000 | (cr << 16) | (cr << 8) | (cr));
                    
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
