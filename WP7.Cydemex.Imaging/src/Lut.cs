using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace WP7.Cydemex.Imaging
{
    /// <summary>
    /// One 256-entry lookup table per channel; a new table maps every level to itself.
    /// </summary>
    public class Lut
    {
        public byte[] R;
        public byte[] G;
        public byte[] B;


        #region Constructor
        public Lut()
        {
            R = new byte[256];
            G = new byte[256];
            B = new byte[256];

            for (int i = 0; i < 256; ++i)
            {
                R[i] = G[i] = B[i] = (byte)i;
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Chains lut after this table, so tables apply in the order of the calls.
        /// </summary>
        public void ApplyLut(Lut lut)
        {
            for (int i = 0; i < 256; ++i)
            {
                R[i] = lut.R[R[i]];
                G[i] = lut.G[G[i]];
                B[i] = lut.B[B[i]];
            }
        }

        /// <summary>
        /// One curve for all three channels.
        /// </summary>
        public static Lut CreateFromRgbCurves(List<Point> curve)
        {
            return CreateFromRgbCurves(curve, curve, curve);
        }

        public static Lut CreateFromRgbCurves(List<Point> curveR, List<Point> curveG, List<Point> curveB)
        {
            return new Lut
            {
                R = CreateFromCurve(curveR),
                G = CreateFromCurve(curveG),
                B = CreateFromCurve(curveB)
            };
        }

        /// <summary>
        /// Level i takes the gradient's colour at offset i * 100 / 255.
        /// </summary>
        public static Lut CreateFromGradient(Gradient gradient)
        {
            Lut lut = new Lut();
            int last = gradient.Count - 1;

            for (int i = 0; i < 256; ++i)
            {
                double offset = i * 100.0 / 255.0;
                int next = 0;

                while (next < last && gradient[next].Offset < offset)
                {
                    ++next;
                }

                Color to = gradient[next].Color;
                Color from = next > 0 ? gradient[next - 1].Color : to;
                double span = next > 0 ? gradient[next].Offset - gradient[next - 1].Offset : 0;
                double t = span > 0 ? MathHelper.Clamp((offset - gradient[next - 1].Offset) / span, 0, 1) : 1;

                lut.R[i] = MathHelper.ClampToByte(MathHelper.Lerp(from.R, to.R, t));
                lut.G[i] = MathHelper.ClampToByte(MathHelper.Lerp(from.G, to.G, t));
                lut.B[i] = MathHelper.ClampToByte(MathHelper.Lerp(from.B, to.B, t));
            }

            return lut;
        }
        #endregion

        #region Private methods
        /// <summary>
        /// A spline through the control points; levels left of the first point or right of the
        /// last keep that point's value. A later point with the same level replaces an earlier one.
        /// </summary>
        private static byte[] CreateFromCurve(List<Point> curve)
        {
            SplineInterpolator spline = new SplineInterpolator();
            double first = double.MaxValue,
                   last = double.MinValue;
            byte[] table = new byte[256];

            foreach (Point point in curve)
            {
                spline.Add(point.X, point.Y);
                first = Math.Min(first, point.X);
                last = Math.Max(last, point.X);
            }

            for (int i = 0; i < 256; ++i)
            {
                table[i] = MathHelper.ClampToByte(spline.Interpolate(MathHelper.Clamp(i, first, last)));
            }

            return table;
        }
        #endregion
    }
}
