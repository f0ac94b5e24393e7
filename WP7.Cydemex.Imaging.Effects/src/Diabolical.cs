/*
 * Recolors the image by mapping each pixel's red value through a fixed five-stop color gradient,
 * which is also darkened in proportion to the input level. Initialize builds the three per-channel
 * tables once from the gradient. Execute then looks up all three output channels using only the
 * red byte of each pixel.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using WP7.Cydemex.Imaging;

namespace WP7.Cydemex.Imaging.Effects
{
    [EffectCategory(EffectCategory.MapColors, creatable: false)]
    public class Diabolical : BaseEffect
    {
        private byte[] _lutR, _lutG, _lutB;

        public Diabolical()
            : base()
        {
        }

        public Diabolical(WriteableBitmap bitmap)
            : base(bitmap)
        {
        }
        
        internal Diabolical(BaseEffect master, WriteableBitmap bitmap, int progressBegin, int progressEnd)
            : base(master, bitmap, progressBegin, progressEnd)
        {
        }

        protected override void Initialize()
        {
            var gradient = new Gradient();
            // The colors and positions of the five stops are fixed, and the effect has no settable
            // properties.
            gradient.Add(new GradientStop(new Color() { A = 0xff, R = 0x48, G = 0x1e, B = 0x20 }, 0f));
            gradient.Add(new GradientStop(new Color() { A = 0xff, R = 0x65, G = 0x42, B = 0x50 }, 21.8));
            gradient.Add(new GradientStop(new Color() { A = 0xff, R = 0x77, G = 0x85, B = 0xac }, 46.3));
            gradient.Add(new GradientStop(new Color() { A = 0xff, R = 0xeb, G = 0xe9, B = 0xce }, 80.2));
            gradient.Add(new GradientStop(new Color() { A = 0xff, R = 0xff, G = 0xff, B = 0xff }, 100));
            
            var lut = Lut.CreateFromGradient(gradient);

            _lutR = new byte[256];
            _lutG = new byte[256];
            _lutB = new byte[256];

            int i;
            for (i = 0; i < 256; i++)
            {
                // Each gradient value is scaled by i / 256, so dark inputs give darker outputs. A
                // gradient red of 200 at i = 128 gives 200 * 128 >> 8 = 100, and i = 0 always
                // gives 0.
                _lutR[i] = MathHelper.ClampToByte((lut.R[i] * i) >> 8);
                _lutG[i] = MathHelper.ClampToByte((lut.G[i] * i) >> 8);
                _lutB[i] = MathHelper.ClampToByte((lut.B[i] * i) >> 8);
            }
        }

        protected override void Execute()
        {
            var bitmap = Source;

            //local data
            var pixels = bitmap.Pixels;
            int width = bitmap.PixelWidth;
            int height = bitmap.PixelHeight;
            int progress = 0;

            int p;
            byte level;
            
            int x, y;
            int i = 0;
            
            for (y = 0; y < height && !Cancelled; ++y)
            {
                for (x = 0; x < width; ++x, ++i)
                {
                    p = pixels[i];
                    byte r = (byte)(p >> 16);
                    byte g = (byte)(p >> 8);
                    byte b = (byte)(p);

                    // Only red selects the table entry, so the source green and blue bytes have no
                    // effect on the result.
                    level = r;

                    r = _lutR[level];
                    g = _lutG[level];
                    b = _lutB[level];

                    // The output pixel is written fully opaque, whatever the source alpha was.
                    pixels[i] = unchecked((int)0xff000000 | (r << 16) | (g << 8) | (b));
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
