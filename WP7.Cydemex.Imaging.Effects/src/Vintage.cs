/*
 * Gives an image a retro tint. Each channel's contrast is first stretched around 127, and the
 * result is exclusion-blended with a fixed colour chosen by Mode. Initialize fills three
 * per-channel tables and the tint colour, and Execute reads them while rewriting Source's pixels
 * in place with alpha forced to opaque.
 */
using System.Windows.Media.Imaging;
using WP7.Cydemex.PropertyModel;
namespace WP7.Cydemex.Imaging.Effects
{
    [EffectCategory(EffectCategory.Stylized, true, color: true)]
    public class Vintage : BaseEffect
    {
        public static DoublePropertyConfiguration AmountConfiguration
        {
            get { return new DoublePropertyConfiguration(30.0, 20.0, 80.0); }
        }
        private double _amountProperty = AmountConfiguration.DefaultValue;
        public static EnumPropertyConfiguration<VintageMode> ModeConfiguration
        {
            get { return new EnumPropertyConfiguration<VintageMode>(VintageMode.Seventies); }
        }
        private VintageMode _modeProperty = ModeConfiguration.DefaultValue;

        public enum VintageMode
        {
            Seventies,
            Eighties,
            Glamour,
        }

        public Vintage() { }
        public Vintage(WriteableBitmap bitmap)
            : base(bitmap) { }
        internal Vintage(BaseEffect master, WriteableBitmap bitmap, int progressBegin, int progressEnd)
            : base(master, bitmap, progressBegin, progressEnd) { }

        public double Amount
        {
            get { return _amountProperty; }
            set { _amountProperty = AmountConfiguration.FixValue(value); }
        }
        public VintageMode Mode
        {
            get { return _modeProperty; }
            set { _modeProperty = ModeConfiguration.FixValue(value); }
        }

        private byte[,] _blendMode;
        private byte[] _lutR;
        private byte[] _lutG;
        private byte[] _lutB;
        private byte _vintageColorR;
        private byte _vintageColorG;
        private byte _vintageColorB;
        protected override void Initialize()
        {
            // Execute looks up each stretched channel and its tint component in this exclusion
            // table.
            _blendMode = BlendHelper.CreateExclusionBlendMode(1.0);
            _lutR = new byte[256];
            _lutG = new byte[256];
            _lutB = new byte[256];
            // All three channels use the same factor, so the three tables hold identical values.
            // Amount 30 gives a slope of 1.3: i = 200 maps to 73·1.3 + 127 ≈ 222, and i = 30 maps
            // to about 1.
            double brightnessR = this.Amount / 100.0, brightnessG = this.Amount / 100.0, brightnessB = this.Amount / 100.0;
            for (int i = 0; i < 256; i++)
            {
                _lutR[i] = MathHelper.ClampToByte((i - 127.0) * (brightnessR + 1.0) + 127.0);
                _lutG[i] = MathHelper.ClampToByte((i - 127.0) * (brightnessG + 1.0) + 127.0);
                _lutB[i] = MathHelper.ClampToByte((i - 127.0) * (brightnessB + 1.0) + 127.0);
            }

            // Each mode selects a fixed tint colour. If Mode is none of the three, the tint fields
            // are left as they were, which is zero on a new instance.
            if (this.Mode == VintageMode.Seventies)
            {
                _vintageColorR = 54;
                _vintageColorG = 0;
                _vintageColorB = 0;
            }
            else if (this.Mode == VintageMode.Eighties)
            {
                _vintageColorR = 18;
                _vintageColorG = 32;
                _vintageColorB = 0;
            }
            else if (this.Mode == VintageMode.Glamour)
            {
                _vintageColorR = 0;
                _vintageColorG = 13;
                _vintageColorB = 94;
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

                    // Contrast is stretched first, so the tint is applied to the stretched values.
                    srcR = _lutR[srcR];
                    srcG = _lutG[srcG];
                    srcB = _lutB[srcB];

                    // Each channel is the base and the matching tint component is the layer, with
                    // the same table used for R, G and B.
                    srcR = _blendMode[srcR, _vintageColorR];
                    srcG = _blendMode[srcG, _vintageColorG];
                    srcB = _blendMode[srcB, _vintageColorB];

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
