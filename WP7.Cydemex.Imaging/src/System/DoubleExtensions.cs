namespace System
{
    public static class DoubleExtensions
    {
        /// <summary>
        /// False for NaN and both infinities.
        /// </summary>
        public static bool IsFinite(double value)
        {
            return double.IsFinite(value);
        }

        /// <summary>
        /// Rounds as MathHelper.Round does: half away from zero.
        /// </summary>
        public static int Round(this double value)
        {
            return MathHelper.Round(value);
        }
    }
}
