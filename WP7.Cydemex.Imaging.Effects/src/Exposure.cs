/*
 * Brightens or darkens the red, green and blue channels through one 256-entry lookup table.
 * Initialize turns Value and Gamma into that table, and Execute reads it while rewriting the
 * pixels of Source in place, so Initialize has to run before Execute. Alpha is forced to opaque.
 */
using System;
using System.Windows.Media.Imaging;
using WP7.Cydemex.PropertyModel;
namespace WP7.Cydemex.Imaging.Effects
{
    [EffectCategory(EffectCategory.Adjustment, true, color: true)]
    public class Exposure : BaseEffect
    {
        public static DoublePropertyConfiguration ValueConfiguration
        {
            get { return new DoublePropertyConfiguration(0.0, -20.0, 20.0); }
        }
        private double _valueProperty = ValueConfiguration.DefaultValue;
        public static DoublePropertyConfiguration GammaConfiguration
        {
            get { return new DoublePropertyConfiguration(1.0, 0.0, 10.0); }
        }
        private double _gammaProperty = GammaConfiguration.DefaultValue;

        public Exposure() { }
        public Exposure(WriteableBitmap bitmap)
            : base(bitmap) { }
        internal Exposure(BaseEffect master, WriteableBitmap bitmap, int progressBegin, int progressEnd)
            : base(master, bitmap, progressBegin, progressEnd) { }

        public double Value
        {
            get { return _valueProperty; }
            set { _valueProperty = ValueConfiguration.FixValue(value); }
        }
        public double Gamma
        {
            get { return _gammaProperty; }
            set { _gammaProperty = GammaConfiguration.FixValue(value); }
        }

        private byte[] _lut;
        protected override void Initialize()
        {
            _lut = new byte[256];

            var exposure = this.Value / 10.0;
            var gamma = this.Gamma;
            // Value in -20..20 becomes an exposure of -2..2. Negative exposures are softened to
            // e/(|e|+1), so -20 gives -2 and then -2/3, while positive ones pass through
            // unchanged.
            if (exposure < 0) exposure = exposure / ((-exposure) + 1);
            for (int i = 0; i < 256; i++)
            {
                // Adds 255·log2(1 + e/2.5·i/255) to the input level. With e = 2 and i = 255 that
                // is 255·log2(1.8) ≈ 216, so v ≈ 471 before clamping. At i = 0 the log is 0, so
                // black stays black for any exposure.
                double v = i + 255 * Math.Log((1 + (exposure / 2.5) * (i / 255.0)), 2);
                // The ratio is clamped to 0..1 and raised to 1/gamma. Gamma 1 leaves it unchanged.
                // Gamma 0, the lower bound, takes the else branch and gives an all-black table.
                if (gamma > 0) v = 255 * Math.Pow(MathHelper.Clamp(v / 255.0, 0.0, 1.0), 1.0 / gamma);
                else v = 0;
                _lut[i] = MathHelper.ClampToByte(v);
            }
        }
        protected override void Execute()
        {
            WriteableBitmap source = this.Source;
            int[] sourcePixels = source.Pixels;
            int width = source.PixelWidth, height = source.PixelHeight;
            int pos = 0, progress = 0;
            for (int y = 0; y < height && !this.Cancelled; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    int argbOld = sourcePixels[pos];
                    byte srcR = (byte)(argbOld >> 16), srcG = (byte)(argbOld >> 8), srcB = (byte)argbOld;

                    srcR = _lut[srcR];
                    srcG = _lut[srcG];
                    srcB = _lut[srcB];

                    // R, G and B are written back with alpha fixed at 0xff, so any transparency in
                    // the source is dropped.
                    sourcePixels[pos] = unchecked((int)0xff000000) | (srcR << 16) | (srcG << 8) | srcB;
                    pos++;
                }
                // Progress is the percentage of rows done and is reported only when it lands on a
                // multiple of 5. With a height of 3 the values are 33, 66 and 100, so only 100 is
                // reported.
                progress = (int)((y + 1) * 100.0 / height);
                if (progress % 5 == 0)
                {
                    this.UpdateProgress(progress);
                }
            }
        }
    }
}
