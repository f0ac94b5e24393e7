using System;
using System.Windows.Media.Imaging;
namespace WP7.Cydemex.Imaging.Effects
{
    [EffectCategory(EffectCategory.Adjustment, false, color: true)]
    public class GammaNormalize : BaseEffect
    {
        public GammaNormalize() { }
        public GammaNormalize(WriteableBitmap bitmap)
            : base(bitmap) { }
        internal GammaNormalize(BaseEffect master, WriteableBitmap bitmap, int progressBegin, int progressEnd)
            : base(master, bitmap, progressBegin, progressEnd) { }

        private byte[] _lut;
        /// <summary>
        /// Builds one table that stretches the grayscale histogram range [ka, kw] to 0..255 and then
        /// applies a gamma that brings the mean towards the middle grey. The same table is applied
        /// to R, G and B, so the channels are not levelled separately.
        /// </summary>
        protected override void Initialize()
        {
            var hist = new Histogram(this.Source, Histogram.Sampling.Half);
            double ka = hist.GetLowerBound(Histogram.Channel.Intensity, 1.0) / 255.0, kw = hist.GetUpperBound(Histogram.Channel.Intensity, 1.0) / 255.0;
            var avg = hist.GetMean(Histogram.Channel.Intensity);

            double gamma = Math.Log(0.5) / Math.Log((255.0 - avg) / 255.0);

            _lut = new byte[256];
            for (int i = 0; i < 256; i++)
            {
                // For example, with ka = 20/255 and kw = 235/255, the stretch maps 20 to 0 and 235
                // to 255. Equal bounds (a flat image) would divide by zero, so the identity table
                // is used instead.
                if (ka != kw) _lut[i] = MathHelper.ClampToByte(255 * ((i / 255.0) - ka) / (kw - ka));
                else _lut[i] = (byte)i;
                // Then the gamma brings the mean towards the middle grey.
                if (gamma > 0) _lut[i] = MathHelper.ClampToByte(255 * Math.Pow(MathHelper.Clamp(_lut[i] / 255.0, 0.0, 1.0), 1.0 / gamma));
            }
        }
        protected override void Execute()
        {
            WriteableBitmap source = this.Source;
            int[] sourcePixels = source.Pixels;
            int width = source.PixelWidth, height = source.PixelHeight;
            int pos = 0, progress = 0;
            // Cancellation is checked per row, so a cancelled run leaves the top rows adjusted and
            // the rest untouched.
            for (int y = 0; y < height && !this.Cancelled; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    int argbOld = sourcePixels[pos];
                    byte srcR = (byte)(argbOld >> 16), srcG = (byte)(argbOld >> 8), srcB = (byte)argbOld;

                    srcR = _lut[srcR];
                    srcG = _lut[srcG];
                    srcB = _lut[srcB];

                    // Alpha is forced to 255.
                    sourcePixels[pos] = unchecked((int)0xff000000) | (srcR << 16) | (srcG << 8) | srcB;
                    pos++;
                }
                progress = (int)((y + 1) * 100.0 / height);
                if (progress % 5 == 0)
                {
                    this.UpdateProgress(progress);
                }
            }
        }
    }
}
