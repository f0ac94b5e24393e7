/*
 * Turns an image into a grey, pencil-like drawing. Execute copies the original pixels and
 * box-blurs Source in place. It passes the blurred colours through an inverting contrast table
 * built by Initialize, then colour-dodges the original luma with the luma of that result. The
 * output is grey in all three channels, with alpha forced to opaque.
 */
using System.Windows.Media.Imaging;
using WP7.Cydemex.PropertyModel;
namespace WP7.Cydemex.Imaging.Effects
{
    [EffectCategory(EffectCategory.Artistic, true, color: true)]
    public class PencilSketch : BaseEffect
    {
        public static DoublePropertyConfiguration TipSizeConfiguration
        {
            get { return new DoublePropertyConfiguration(10.0, 0.0, 20.0); }
        } 
        private double _tipSizeProperty = TipSizeConfiguration.DefaultValue;
        public static DoublePropertyConfiguration ColorRangeConfiguration
        {
            get { return new DoublePropertyConfiguration(1, -20.0, 20.0); }
        }
        private double _colorRangeProperty = ColorRangeConfiguration.DefaultValue;

        public PencilSketch() { }
        public PencilSketch(WriteableBitmap bitmap)
            : base(bitmap) { }
        internal PencilSketch(BaseEffect master, WriteableBitmap bitmap, int progressBegin, int progressEnd)
            : base(master, bitmap, progressBegin, progressEnd) { }

        public double TipSize
        {
            get { return _tipSizeProperty; }
            set { _tipSizeProperty = TipSizeConfiguration.FixValue(value); }
        }
        public double ColorRange
        {
            get { return _colorRangeProperty; }
            set { _colorRangeProperty = ColorRangeConfiguration.FixValue(value); }
        }

        private byte[,] _blendMode;
        private byte[] _lut;
        protected override void Initialize()
        {
            _blendMode = BlendHelper.CreateColorDodgeBlendMode(1.0);

            // The table is shifted by ColorRange percent of 255, and ColorRange also sets its
            // slope. A positive ColorRange makes lutLuminance negative, so the slope is lutR < 1
            // and the table flattens. A negative ColorRange divides by lutX < 1 and steepens it.
            var lutAdd = ColorRange / 100.0 * 255.0;
            var lutLuminance = -ColorRange / 100.0;
            double lutR = 1.0, lutX = 1.0;
            if (lutLuminance < 0.0) lutR = lutLuminance + 1.0;
            else if (lutLuminance > 0.0) lutX = 1.0 - lutLuminance;
            _lut = new byte[256];
            for (int i = 0; i < 256; i++)
                _lut[i] = (byte)(255 - MathHelper.ClampToByte((i - 127.0 + lutAdd) * lutR / lutX + 127.0));
        }
        protected override void Execute()
        {
            WriteableBitmap source = this.Source;
            int[] sourcePixels = source.Pixels;
            int width = source.PixelWidth, height = source.PixelHeight;
            int progress = 0;
            // The original is copied because the blur rewrites Source; this copy supplies the base
            // luma.
            var copy = (int[])sourcePixels.Clone();
            this.UpdateProgress(1);
            // TipSize sets the blur radius, and the blur reports progress within 1–80 of this
            // effect.
            new BoxBlur(this, source, 1, 80)
            {
                Radius = MathHelper.Round(this.TipSize),
            }.Apply();
            {
                int pos = 0;
                for (int y = 0; y < height && !this.Cancelled; y++)
                {
                    for (int x = 0; x < width; x++)
                    {
                        int argbOld = copy[pos], argbNew = sourcePixels[pos];
                        byte srcAR = (byte)(argbOld >> 16), srcAG = (byte)(argbOld >> 8), srcAB = (byte)argbOld;
                        byte srcRR = (byte)(argbNew >> 16), srcRG = (byte)(argbNew >> 8), srcRB = (byte)argbNew;

                        srcRR = _lut[srcRR];
                        srcRG = _lut[srcRG];
                        srcRB = _lut[srcRB];

                        // This uses the same 1024-weight luma as the other effects. Y is the luma
                        // of the original pixel, and invertedLuma is that of the blurred, inverted
                        // colour.
                        byte Y = (byte)((117 * srcAB + 601 * srcAG + 306 * srcAR) >> 10);
                        byte invertedLuma = (byte)((117 * srcRB + 601 * srcRG + 306 * srcRR) >> 10);

                        // The original luma is the base and the inverted blur luma is the layer in
                        // the colour-dodge table. The single result is written to all three
                        // channels.
                        var blend = _blendMode[Y, invertedLuma];
                        srcAR = blend;
                        srcAG = blend;
                        srcAB = blend;

                        sourcePixels[pos] = unchecked((int)0xff000000) | (srcAR << 16) | (srcAG << 8) | srcAB;
                        pos++;
                    }
                    // This pass covers the remaining progress from 80 to 100.
                    progress = (int)((y + 1) * 20.0 / height + 80.0);
                    if (progress % 5 == 0)
                    {
                        this.UpdateProgress(progress);
                    }
                }
                // The copy is not read after the loop and is passed to GCHelper.Collect.
                GCHelper.Collect(copy);
            }
        }
    }
}
