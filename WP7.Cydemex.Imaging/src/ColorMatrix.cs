namespace WP7.Cydemex.Imaging
{
    /// <summary>
    /// A 5x5 colour matrix (red, green, blue, alpha, offset) indexed [input, output]: the new red
    /// is r * [0, 0] + g * [1, 0] + b * [2, 0]. A new matrix is the identity.
    /// </summary>
    public class ColorMatrix
    {
        /// <summary>
        /// How a new matrix is combined with the current one. Append and MatrixFirst apply the
        /// current matrix first and the new one after it; AppendPre applies the new one first.
        /// </summary>
        public enum Order
        {
            Append,
            AppendPre,
            MatrixFirst
        }

        private const int Size = 5;

        /// <summary>
        /// The luminance weights the saturation keeps: a grey stays grey at any factor.
        /// </summary>
        private static readonly double[] Luminance = { 0.3086, 0.6094, 0.0820 };

        private double[,] _m;


        #region Constructor
        public ColorMatrix()
        {
            _m = new double[Size, Size];

            for (int i = 0; i < Size; ++i)
            {
                _m[i, i] = 1;
            }
        }
        #endregion

        #region Methods
        public double this[int input, int output]
        {
            get
            {
                return _m[input, output];
            }
            set
            {
                _m[input, output] = value;
            }
        }

        /// <summary>
        /// 0 gives grey, 1 no change, above 1 stronger colours.
        /// </summary>
        public void SetSaturation(double saturation, Order order = Order.Append)
        {
            SetSaturationRgb(saturation, saturation, saturation, order);
        }

        /// <summary>
        /// Each factor sets how far its output channel moves away from the grey of the pixel.
        /// </summary>
        public void SetSaturationRgb(double r, double g, double b, Order order)
        {
            ColorMatrix saturation = new ColorMatrix();
            double[] factors = { r, g, b };

            for (int input = 0; input < 3; ++input)
            {
                for (int output = 0; output < 3; ++output)
                {
                    saturation[input, output] = (1 - factors[output]) * Luminance[input] + (input == output ? factors[output] : 0);
                }
            }

            _m = order == Order.AppendPre ? Multiply(saturation._m, _m) : Multiply(_m, saturation._m);
        }
        #endregion

        #region Private methods
        /// <summary>
        /// With row vectors, the result applies first, then second.
        /// </summary>
        private static double[,] Multiply(double[,] first, double[,] second)
        {
            double[,] result = new double[Size, Size];

            for (int i = 0; i < Size; ++i)
            {
                for (int j = 0; j < Size; ++j)
                {
                    for (int k = 0; k < Size; ++k)
                    {
                        result[i, j] += first[i, k] * second[k, j];
                    }
                }
            }

            return result;
        }
        #endregion
    }
}
