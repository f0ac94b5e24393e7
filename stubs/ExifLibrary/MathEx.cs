// Stand-in replacement of the outside ExifLibrary: the unsigned fraction of EXIF RATIONAL values.
namespace WP7.Cydemex.ExifLibrary
{
    public static class MathEx
    {
        public struct UFraction32
        {
            public uint Numerator;
            public uint Denominator;

            public UFraction32(uint numerator, uint denominator)
            {
                Numerator = numerator;
                Denominator = denominator;
            }

            /// <summary>
            /// The value over the largest power of ten (up to 10^9) that keeps the numerator in
            /// range, reduced by the common divisor.
            /// </summary>
            public UFraction32(double value)
            {
                ulong denominator = 1;
                while (denominator < 1000000000 && value * denominator * 10 <= uint.MaxValue &&
                    value * denominator != Math.Floor(value * denominator))
                {
                    denominator *= 10;
                }
                ulong numerator = (ulong)Math.Round(value * denominator);
                ulong a = numerator, b = denominator;
                while (b != 0)
                {
                    ulong t = a % b;
                    a = b;
                    b = t;
                }
                Numerator = (uint)(numerator / a);
                Denominator = (uint)(denominator / a);
            }
        }
    }
}
