/*
 * Recolours a bitmap's pixels in place with a fixed warm tone. Initialize fills every field:
 * per-channel curve tables, nine desaturation coefficients and fill tables that pull tones toward
 * one colour. Execute reads only those fields, so it depends on Initialize having run first. It
 * sends each pixel through the curves, then the matrix, then the fill tables, in that order, and
 * writes it back fully opaque.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using WP7.Cydemex.PropertyModel;

namespace WP7.Cydemex.Imaging.Effects
{
    /// <summary>
    /// Represents an effect that adds a reddish infection (unreal nature) to an image.
    /// </summary>
    [EffectCategory(EffectCategory.Others, register: false)]
    public class Infection : BaseEffect
    {
        /// <summary>
        /// Curve tables copied from the combined Lut; Execute indexes them with a pixel's channel
        /// byte.
        /// </summary>
        private byte[] _lutR;
        private byte[] _lutG;
        private byte[] _lutB;

        private byte[] _fillLutR;
        private byte[] _fillLutG;
        private byte[] _fillLutB;

        private double _rr, _rg, _rb, _gr, _gg, _gb, _br, _bg, _bb;

        /// <summary>
        /// Initializes a new instance of the <see cref="Infection"/> class.
        /// </summary>
        public Infection() { }

        /// <summary>
        /// Initializes a new instance of the <see cref="Infection"/> class.
        /// </summary>
        /// <param name="bitmap">The bitmap.</param>
        public Infection(WriteableBitmap bitmap)
            : base(bitmap) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="Infection"/> class.
        /// </summary>
        internal Infection(BaseEffect master, WriteableBitmap bitmap, int progressBegin, int progressEnd)
            : base(master, bitmap, progressBegin, progressEnd) { }

        protected override void Initialize()
        {
            var combinedLut = new Lut();
            // All three Lut.CreateFromRgbCurves results are applied to the same Lut in this order,
            // so Execute needs only one lookup per channel to cover every curve stage.
            combinedLut.ApplyLut(Lut.CreateFromRgbCurves(new List<Point> { new Point(0, 0), new Point(143, 109), new Point(255, 255) }));
            combinedLut.ApplyLut(Lut.CreateFromRgbCurves(
                new List<Point> { new Point(0, 0), new Point(54, 0), new Point(137, 113), new Point(195, 214), new Point(255, 255) },
                new List<Point> { new Point(0, 0), new Point(100, 80), new Point(133, 137), new Point(255, 255) },
                new List<Point> { new Point(0, 5), new Point(255, 250) }));
            combinedLut.ApplyLut(Lut.CreateFromRgbCurves(new List<Point> { new Point(0, 0), new Point(130, 101), new Point(255, 255) }));

            _lutR = combinedLut.R;
            _lutG = combinedLut.G;
            _lutB = combinedLut.B;

            // colorfill matrix
            var saturation = -48;
            var saturationMatrix = new ColorMatrix();
            // The setting of -48 gives a factor of (-48 + 100) / 100 = 0.52.
            saturationMatrix.SetSaturation((saturation + 100d) / 100d, ColorMatrix.Order.Append);

            // The matrix is read with the input channel as the first index and the output channel
            // as the second. So _rg, taken from [1, 0], is green's weight in the new red, and _gr,
            // from [0, 1], is red's weight in the new green.
            _rr = saturationMatrix[0, 0];
            _rg = saturationMatrix[1, 0];
            _rb = saturationMatrix[2, 0];
            _gr = saturationMatrix[0, 1];
            _gg = saturationMatrix[1, 1];
            _gb = saturationMatrix[2, 1];
            _br = saturationMatrix[0, 2];
            _bg = saturationMatrix[1, 2];
            _bb = saturationMatrix[2, 2];

            // calibrate for force
            _fillLutR = new byte[256];
            _fillLutG = new byte[256];
            _fillLutB = new byte[256];
            var force = new Color { A = 0xFF, R = 214, G = 159, B = 65 };

            // Below 128, an entry scales i by force/128; from 128 up, it scales the distance to
            // 255 by (255 - force)/128. For red (214): i = 64 gives 64 * 214 >> 7 = 107, i = 128
            // gives 255 - (127 * 41 >> 7) = 215, and 0 and 255 map to themselves.
            for (int i = 0; i < 256; i++)
            {
                if (i < 128)
                {
                    _fillLutR[i] = MathHelper.ClampToByte((i * force.R) >> 7);
                    _fillLutG[i] = MathHelper.ClampToByte((i * force.G) >> 7);
                    _fillLutB[i] = MathHelper.ClampToByte((i * force.B) >> 7);
                }
                else
                {
                    _fillLutR[i] = MathHelper.ClampToByte(255 - (((255 - i) * (255 - force.R)) >> 7));
                    _fillLutG[i] = MathHelper.ClampToByte(255 - (((255 - i) * (255 - force.G)) >> 7));
                    _fillLutB[i] = MathHelper.ClampToByte(255 - (((255 - i) * (255 - force.B)) >> 7));
                }
            }
        }

        protected override void Execute()
        {
            var writeableBitmap = Source;

            int[] data = writeableBitmap.Pixels;
            int width = writeableBitmap.PixelWidth;
            int height = writeableBitmap.PixelHeight;
            int percent = 0;
            int index = 0;
            int color;
            byte r, g, b;

            // Cancellation is checked only between rows, so a cancelled run leaves the rows above
            // it changed and the rest untouched.
            for (int y = 0; y < height && !Cancelled; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    // get pixel color
                    color = data[index];

                    // break apart color
                    r = (byte)(color >> 16);
                    g = (byte)(color >> 8);
                    b = (byte)(color);

                    // Apply precalculated lookup tables:
                    r = _lutR[r];
                    g = _lutG[g];
                    b = _lutB[b];
                    // Green and blue take the pixel's own red and green, not those just written.
                    byte r0 = r, g0 = g;
                    // The red output uses the inputs weighted by _rr, _rg and _rb. The result is
                    // clamped because the weighted sum can leave the 0 to 255 range.
                    r = MathHelper.ClampToByte(((r * (_rr)) + (g * (_rg)) + (b * (_rb))));
                    g = MathHelper.ClampToByte(((r0 * (_gr)) + (g * (_gg)) + (b * (_gb))));
                    b = MathHelper.ClampToByte(((r0 * (_br)) + (g0 * (_bg)) + (b * (_bb))));

                    // apply red fill:

                    // get red, green, and blue pixel
                    r = _fillLutR[r];
                    g = _fillLutG[g];
                    b = _fillLutB[b];

                    // Alpha is forced to 0xFF, so any transparency in the source is dropped.
                    data[index] = unchecked((int)0xFF000000) | (r << 16) | (g << 8) | b;
                    ++index;
                }

                // Progress runs from 0 to 100 here. Because of integer truncation, several rows
                // can report the same value, and a small height can skip multiples of 5: height 3
                // gives 33, 66 and 100, so only 100 is reported.
                percent = (int)(((y + 1) * 100d) / height);
                if (percent % 5 == 0)
                    UpdateProgress(percent);
            }
        }
    }
}
