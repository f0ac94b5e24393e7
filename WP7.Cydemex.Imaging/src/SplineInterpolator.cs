/*
 * Interpolates a natural cubic spline through points stored by x, so adding an existing x replaces
 * its y. The second derivatives in _y2 are computed lazily: Add clears them, and the next
 * Interpolate calls PreCompute. Interpolate then bisects the sorted keys to find the enclosing
 * interval and evaluates that interval's cubic. Both methods need at least two points.
 */
using System.Collections.Generic;
using System.Linq;

namespace WP7.Cydemex.Imaging
{
    public class SplineInterpolator
    {
        private Dictionary<double, double> _points;
        private double[] _y2;


        #region Constructor
        public SplineInterpolator()
        {
            _points = new Dictionary<double, double>();
            _y2 = null;
        }
        #endregion

        #region Methods
        public void Add(double x, double y)
        {
            _points[x] = y;
            _y2 = null;
        }

        public void Clear()
        {
            _points.Clear();
        }

        public int Count
        {
            get
            {
                return _points.Count;
            }
        }

        public double Interpolate(double x)
        {
            if (_y2 == null)
            {
                PreCompute();
            }

            IList<double> keys = GetSortedKeys();
            int n = keys.Count;
            int klo = 0,
                khi = n - 1;

            // Bisection ends with keys[klo] <= x < keys[khi] when x lies inside the range. Outside
            // the range, the first or last interval is extended.
            while (khi - klo > 1)
            {
                int k = (khi + klo) >> 1;

                if (keys[k] > x)
                {
                    khi = k;
                }
                else
                {
                    klo = k;
                }
            }

            // a and b sum to 1. At x = keys[klo], a is 1 and b is 0, so the stored y is returned
            // exactly.
            double h = keys[khi] - keys[klo],
                   a = (keys[khi] - x) / h,
                   b = (x - keys[klo]) / h;

            // The linear blend is corrected by the cubic term from the two end second derivatives,
            // scaled by h squared over 6.
            return (a * _points[keys[klo]]) + (b * _points[keys[khi]]) +
                ((((a * a * a) - a) * _y2[klo]) + (((b * b * b) - b) * _y2[khi])) * (h * h) / 6.0;
        }
        #endregion

        #region Private methods
        private void PreCompute()
        {
            int n = _points.Count;
            double[] u = new double[n];
            IList<double> keys = GetSortedKeys();

            _y2 = new double[n];
            // Zero second derivatives at both ends, here and at _y2[n - 1], make this a natural
            // spline.
            u[0] = 0;
            _y2[0] = 0;

            // This is the forward sweep of the tridiagonal system: _y2 and u temporarily hold
            // elimination coefficients, which the back-substitution loop below turns into second
            // derivatives.
            for (int i = 1; i < n - 1; ++i)
            {
                double dxx = keys[i + 1] - keys[i - 1],
                       ratio = (keys[i] - keys[i - 1]) / dxx,
                       sig = (ratio * _y2[i - 1]) + 2.0;

                _y2[i] = (ratio - 1.0) / sig;

                // slopeChange is the difference between the secant slopes on either side of point
                // i.
                double slopeChange = ((_points[keys[i + 1]] - _points[keys[i]]) / (keys[i + 1] - keys[i])) - ((_points[keys[i]] - _points[keys[i - 1]]) / (keys[i] - keys[i - 1]));

                u[i] = (6.0 * slopeChange / dxx - ratio * u[i - 1]) / sig;
            }

            _y2[n - 1] = 0;

            for (int i = n - 2; i >= 0; --i)
            {
                _y2[i] = (_y2[i] * _y2[i + 1]) + u[i];
            }
        }

        private IList<double> GetSortedKeys()
        {
            List<double> keyList = new List<double>();

            foreach (double k in _points.Keys)
            {
                keyList.Add(k);
            }

            // Dictionary enumeration order is not sorted, so the keys are sorted here, and again
            // on every call.
            return keyList.OrderBy(k => k).ToList();
        }
        #endregion
    }
}
