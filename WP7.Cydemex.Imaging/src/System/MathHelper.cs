namespace System
{
    /// <summary>
    /// The small numeric helpers the imaging code shares.
    /// </summary>
    public static class MathHelper
    {
        /// <summary>
        /// Rounds half away from zero, so 2.5 gives 3.
        /// </summary>
        public static int Round(double value)
        {
            return (int)Math.Round(value, MidpointRounding.AwayFromZero);
        }

        public static double Radians(double degrees)
        {
            return degrees * Math.PI / 180.0;
        }

        public static double Distance(double dx, double dy)
        {
            return Math.Sqrt(dx * dx + dy * dy);
        }

        public static double Clamp(double value, double min, double max)
        {
            return value < min ? min : (value > max ? max : value);
        }

        public static int Clamp(int value, int min, int max)
        {
            return value < min ? min : (value > max ? max : value);
        }

        /// <summary>
        /// Rounds to the nearest byte value; values outside 0–255 end at the limits.
        /// </summary>
        public static byte ClampToByte(double value)
        {
            return (byte)Clamp(Round(value), 0, 255);
        }

        public static byte ClampToByte(int value)
        {
            return (byte)Clamp(value, 0, 255);
        }

        /// <summary>
        /// t = 0 gives from, t = 1 gives to.
        /// </summary>
        public static double Lerp(double from, double to, double t)
        {
            return from + (to - from) * t;
        }

        /// <summary>
        /// The integer form: t runs from 0 (from) to 255 (to).
        /// </summary>
        public static int Lerp(int from, int to, int t)
        {
            return from + (to - from) * t / 255;
        }
    }
}
