/*
 * Checks the table and colour helpers the effects build on, calling each as an effect would. Curve
 * turns flat x,y pairs into control points for Lut.CreateFromRgbCurves. Apply multiplies a pixel
 * by a ColorMatrix and clamps each channel. Lut chaining order, gradient lookup, saturation
 * matrices, HSV conversion, histogram analysis and deep cloning are each checked on small worked
 * values.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using WP7.Cydemex.Imaging;
using Xunit;

namespace WP7.Cydemex.Tests
{
    /// <summary>
    /// The helpers the effects build their tables from, used as the effects use them.
    /// </summary>
    public class ImagingHelpersTests
    {
        private static List<Point> Curve(params double[] xy)
        {
            List<Point> points = new List<Point>();

            // The count of numbers must be even, because an odd count indexes past the end on the
            // last y.
            for (int i = 0; i < xy.Length; i += 2)
            {
                points.Add(new Point(xy[i], xy[i + 1]));
            }

            return points;
        }

        /// <summary>
        /// Red as Saturation.Execute computes it: r * [0, 0] + g * [1, 0] + b * [2, 0], and so on.
        /// </summary>
        private static byte[] Apply(ColorMatrix m, byte r, byte g, byte b)
        {
            // Matrix rows are input channels and columns are outputs, so column 0 gives red. Sums
            // outside 0 to 255 are clamped.
            return new[]
            {
                MathHelper.ClampToByte(r * m[0, 0] + g * m[1, 0] + b * m[2, 0]),
                MathHelper.ClampToByte(r * m[0, 1] + g * m[1, 1] + b * m[2, 1]),
                MathHelper.ClampToByte(r * m[0, 2] + g * m[1, 2] + b * m[2, 2])
            };
        }

        [Fact]
        public void CurvesPassThroughTheirPointsAndChainInCallOrder()
        {
            // Retro "Bluish" red: starts at level 43, so darker levels keep the first point's value.
            Lut curves = Lut.CreateFromRgbCurves(Curve(43, 3, 112, 94, 255, 226), Curve(0, 0, 255, 255), Curve(0, 0, 255, 255));

            // R[0] takes the first point's value 3 even though the curve starts at 43, while 112
            // and 255 land exactly on 94 and 226. The green curve is the identity.
            Assert.Equal(new byte[] { 3, 3, 94, 226 }, new[] { curves.R[0], curves.R[43], curves.R[112], curves.R[255] });
            Assert.Equal(128, curves.G[128]);

            Lut halve = Lut.CreateFromRgbCurves(Curve(0, 0, 255, 127));
            Lut invert = Lut.CreateFromRgbCurves(Curve(0, 255, 255, 0));
            Lut chain = new Lut();

            chain.ApplyLut(halve);
            chain.ApplyLut(invert);

            // Halve first, then invert: 255 -> 127 -> 128 (inverting first would give 0).
            Assert.Equal(128, chain.R[255]);
            // Blue 0 halves to 0 and inverts to 255, which also shows that the single curve given
            // to CreateFromRgbCurves reached the blue table.
            Assert.Equal(255, chain.B[0]);
        }

        [Fact]
        public void GradientTableRunsThroughTheStops()
        {
            Gradient gradient = new Gradient();
            gradient.Add(new WP7.Cydemex.Imaging.GradientStop(Color.FromArgb(255, 200, 0, 0), 20));

            // The assertions put black at level 0 and white at 255 around the one stop. At 153,
            // red is halfway from 200 to 255, 227.5, read as 228, and green is halfway from 0 to
            // 255, 127.5, read as 128.
            Lut lut = Lut.CreateFromGradient(gradient);

            // Level 51 is offset 20, level 153 offset 60 (halfway from the red stop to white).
            Assert.Equal(new byte[] { 0, 200, 228, 255 }, new[] { lut.R[0], lut.R[51], lut.R[153], lut.R[255] });
            Assert.Equal(new byte[] { 0, 128 }, new[] { lut.G[51], lut.G[153] });
        }

        [Fact]
        public void SaturationFactorGreysKeepsOrStrengthensAPixel()
        {
            ColorMatrix grey = new ColorMatrix();
            ColorMatrix same = new ColorMatrix();
            ColorMatrix strong = new ColorMatrix();
            ColorMatrix redOnly = new ColorMatrix();

            grey.SetSaturation(0);
            same.SetSaturation(1, ColorMatrix.Order.Append);
            strong.SetSaturation(2, ColorMatrix.Order.MatrixFirst);
            redOnly.SetSaturationRgb(2, 1, 1, ColorMatrix.Order.AppendPre);

            // At factor 0 only grey is left, so the three channels must match whatever weights the
            // matrix uses.
            byte[] greyed = Apply(grey, 200, 100, 50);

            Assert.Equal(greyed[0], greyed[1]);
            Assert.Equal(greyed[0], greyed[2]);
            Assert.Equal(new byte[] { 200, 100, 50 }, Apply(same, 200, 100, 50));
            // Factor 2 drives red and blue to the clamps at 255 and 0, and green lands at 73.
            Assert.Equal(new byte[] { 255, 73, 0 }, Apply(strong, 200, 100, 50));
            // Only red changes, and it is clamped at 255.
            Assert.Equal(new byte[] { 255, 100, 50 }, Apply(redOnly, 200, 100, 50));
            // A grey stays grey at any factor.
            Assert.Equal(new byte[] { 90, 90, 90 }, Apply(strong, 90, 90, 90));
        }

        [Fact]
        public void HsvRoundTripsAndHueSixIsRed()
        {
            double h, s, v, r, g, b;

            // Hue is in sixths of the circle, 0 to 6. Blue is largest, so h = 4 + (r - g) / (max -
            // min) = 4 - 0.2 / 0.6 = 3.6667, with s = 0.6 / 0.8 and v = 0.8.
            ColorSpaceConverter.RgbToHsv(0.2, 0.4, 0.8, out h, out s, out v);
            Assert.Equal(3.6667, h, 4);
            ColorSpaceConverter.HsvToRgb(h, s, v, out r, out g, out b);
            Assert.Equal(0.2, r, 1e-9);
            Assert.Equal(0.4, g, 1e-9);
            Assert.Equal(0.8, b, 1e-9);

            // Hsl wraps a shifted hue into 0..6 and keeps 6 itself.
            ColorSpaceConverter.HsvToRgb(6, 1, 1, out r, out g, out b);
            Assert.Equal(new[] { 1.0, 0.0, 0.0 }, new[] { r, g, b });

            ColorSpaceConverter.RgbToHsv(0.5, 0.5, 0.5, out h, out s, out v);
            Assert.Equal(new[] { 0.0, 0.0, 0.5 }, new[] { h, s, v });
        }

        [Fact]
        public void AnalysisFlagsADarkAndAHighContrastImage()
        {
            WriteableBitmap dark = new WriteableBitmap(10, 10);
            WriteableBitmap split = new WriteableBitmap(10, 10);

            // The dark bitmap keeps red 20 and blue 30, with green running 10 to 109 over its 100
            // pixels. The split bitmap is half black and half white.
            for (int i = 0; i < 100; ++i)
            {
                dark.Pixels[i] = PixelOps.GetPixelInt(20, (byte)(10 + i), 30);
                split.Pixels[i] = i < 50 ? PixelOps.GetPixelInt(0, 0, 0) : PixelOps.GetPixelInt(255, 255, 255);
            }

            BitmapAnalysis darkAnalysis = new BitmapAnalysis(new Histogram(dark), Histogram.Channel.Intensity);
            BitmapAnalysis splitAnalysis = new BitmapAnalysis(new Histogram(split), Histogram.Channel.Intensity);

            Assert.True(darkAnalysis.IsTooDark);
            Assert.True(darkAnalysis.HasLowContrast);
            Assert.True(darkAnalysis.IsNotBalanced);
            Assert.False(darkAnalysis.IsTooBright || darkAnalysis.HasHighContrast);
            Assert.True(splitAnalysis.HasHighContrast);
            Assert.False(splitAnalysis.HasLowContrast || splitAnalysis.IsNotBalanced || splitAnalysis.IsTooDark || splitAnalysis.IsTooBright);
        }

        [Fact]
        public void CloneIsADeepCopy()
        {
            WriteableBitmap original = ImagingTests.Indexed(3, 2);
            WriteableBitmap copy = original.Clone();

            // Clone must give new pixel storage, so filling the copy white leaves the original's
            // indices 0 to 5 untouched.
            WriteableBitmapExtension.Fill(copy, Colors.White);

            Assert.Equal(new[] { 0, 1, 2, 3, 4, 5 }, original.Pixels);
            // 0xFFFFFFFF is beyond int, so unchecked turns it into -1, packed opaque white.
            Assert.All(copy.Pixels, p => Assert.Equal(unchecked((int)0xFFFFFFFF), p));

            Bitmap bitmap = Bitmap.CreateFrom(original);
            // The same check for the Bitmap wrapper: writing -1 into the clone's first pixel
            // leaves the source's packed value 0.
            bitmap.Clone().Pixels[0] = -1;
            Assert.Equal(0, bitmap.Pixels[0].Argb);
        }
    }
}
