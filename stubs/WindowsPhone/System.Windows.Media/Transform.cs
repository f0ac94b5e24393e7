// Stand-in of Silverlight for Windows Phone: transforms hold their values and give their matrix.

namespace System.Windows.Media
{
    /// <summary>
    /// An affine matrix: a point (x, y) maps to (x*M11 + y*M21 + OffsetX, x*M12 + y*M22 + OffsetY).
    /// </summary>
    public struct Matrix
    {
        public Matrix(double m11, double m12, double m21, double m22, double offsetX, double offsetY) : this()
        {
            M11 = m11;
            M12 = m12;
            M21 = m21;
            M22 = m22;
            OffsetX = offsetX;
            OffsetY = offsetY;
        }

        public static Matrix Identity
        {
            get { return new Matrix(1, 0, 0, 1, 0, 0); }
        }

        public double M11 { get; set; }

        public double M12 { get; set; }

        public double M21 { get; set; }

        public double M22 { get; set; }

        public double OffsetX { get; set; }

        public double OffsetY { get; set; }

        /// <summary>
        /// First a, then b.
        /// </summary>
        public static Matrix Multiply(Matrix a, Matrix b)
        {
            return new Matrix(
                a.M11 * b.M11 + a.M12 * b.M21,
                a.M11 * b.M12 + a.M12 * b.M22,
                a.M21 * b.M11 + a.M22 * b.M21,
                a.M21 * b.M12 + a.M22 * b.M22,
                a.OffsetX * b.M11 + a.OffsetY * b.M21 + b.OffsetX,
                a.OffsetX * b.M12 + a.OffsetY * b.M22 + b.OffsetY);
        }
    }

    public abstract class GeneralTransform : DependencyObject
    {
        /// <summary>
        /// The matrix is this stub's only member; Silverlight's GeneralTransform instead maps
        /// points through Transform and TryTransform and offers an Inverse.
        /// </summary>
        public abstract Matrix Value { get; }
    }

    public abstract class Transform : GeneralTransform
    {
        /// <summary>
        /// m applied about (centerX, centerY) instead of the origin.
        /// </summary>
        internal static Matrix About(double centerX, double centerY, Matrix m)
        {
            Matrix toOrigin = new Matrix(1, 0, 0, 1, -centerX, -centerY);
            Matrix back = new Matrix(1, 0, 0, 1, centerX, centerY);
            return Matrix.Multiply(Matrix.Multiply(toOrigin, m), back);
        }
    }

    public class TranslateTransform : Transform
    {
        public double X { get; set; }

        public double Y { get; set; }

        public override Matrix Value
        {
            get { return new Matrix(1, 0, 0, 1, X, Y); }
        }
    }

    public class ScaleTransform : Transform
    {
        public ScaleTransform()
        {
            ScaleX = 1.0;
            ScaleY = 1.0;
        }

        public double ScaleX { get; set; }

        public double ScaleY { get; set; }

        public double CenterX { get; set; }

        public double CenterY { get; set; }

        public override Matrix Value
        {
            get { return About(CenterX, CenterY, new Matrix(ScaleX, 0, 0, ScaleY, 0, 0)); }
        }
    }

    public class RotateTransform : Transform
    {
        public double Angle { get; set; }

        public double CenterX { get; set; }

        public double CenterY { get; set; }

        public override Matrix Value
        {
            get
            {
                double radians = Angle * Math.PI / 180.0;
                double cos = Math.Cos(radians), sin = Math.Sin(radians);
                return About(CenterX, CenterY, new Matrix(cos, sin, -sin, cos, 0, 0));
            }
        }
    }
}
