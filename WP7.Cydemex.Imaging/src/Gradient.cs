/*
 * Keeps GradientStops sorted by ascending offset on a 0 to 100 scale. Every insertion goes through
 * CreateOrUpdate, which drops the first stop with an equal offset, appends the new stop and
 * re-sorts, so inserting never leaves two stops at one offset. A new gradient starts with black at
 * 0 and white at 100.
 */
using System.Collections.Generic;
using System.Windows.Media;

namespace WP7.Cydemex.Imaging
{
    public class Gradient
    {
        private List<GradientStop> _stops;


        #region Constructor
        public Gradient()
        {
            _stops = new List<GradientStop>();

            Add(new GradientStop(Colors.Black, 0));
            Add(new GradientStop(Colors.White, 100));
        }
        #endregion

        #region Methods
        public GradientStop this[int index]
        {
            get
            {
                return _stops[index];
            }
            // The stop at index is removed first. The new value then lands at its sorted position,
            // which can differ from index, and it also replaces any other stop that has the same
            // offset.
            set
            {
                _stops.RemoveAt(index);
                CreateOrUpdate(value);
            }
        }

        public int Count
        {
            get
            {
                return _stops.Count;
            }
        }

        public void Add(GradientStop stop)
        {
            CreateOrUpdate(stop);
        }

        public void Remove(GradientStop stop)
        {
            _stops.Remove(stop);
        }

        public void RemoveAt(int index)
        {
            _stops.RemoveAt(index);
        }

        public void Clear()
        {
            _stops.Clear();
        }

        public void Reverse()
        {
            // Reversing and then mirroring keeps the order ascending. For example, offsets 0, 30,
            // 100 become 100, 30, 0 and then 0, 70, 100.
            _stops.Reverse();
            _stops.ForEach(Invert);
        }
        #endregion

        #region Private methods
        private void CreateOrUpdate(GradientStop stop)
        {
            foreach (GradientStop existing in _stops)
            {
                if (existing.Offset == stop.Offset)
                {
                    // Removing inside the foreach is only possible because the loop breaks at
                    // once; continuing would enumerate a modified list.
                    _stops.Remove(existing);
                    break;
                }
            }

            _stops.Add(stop);
            Reorder();
        }

        private void Reorder()
        {
            _stops.Sort(CompareGradientStops);
        }

        private static int CompareGradientStops(GradientStop stop1, GradientStop stop2)
        {
            if (stop1.Offset < stop2.Offset)
            {
                return -1;
            }
            else if (stop1.Offset > stop2.Offset)
            {
                return 1;
            }

            return 0;
        }

        private static void Invert(GradientStop stop)
        {
            // The stop objects themselves are changed, so any caller holding one sees its new
            // offset.
            stop.Offset = 100 - stop.Offset;
        }
        #endregion
    }
}
