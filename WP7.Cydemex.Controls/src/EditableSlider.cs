using System;
using System.Windows.Controls;

namespace WP7.Cydemex.Controls
{
    /// <summary>
    /// A slider with a title and its value shown in DisplayFormat. The value is kept within
    /// Minimum and Maximum; the settings page sets no range, and its sliders (JPEG quality, font
    /// size and opacity) are all percents, hence 0 to 100 by default.
    /// </summary>
    public class EditableSlider : Control
    {
        private double _value;

        public EditableSlider()
        {
            Minimum = 0;
            Maximum = 100;
        }

        public double Minimum { get; set; }

        public double Maximum { get; set; }

        public string DisplayFormat { get; set; }

        public string DisplayTitle { get; set; }

        /// <summary>
        /// Raises ValueChanged with the new value when the clamped value differs from the old one.
        /// </summary>
        public double Value
        {
            get { return _value; }
            set
            {
                double clamped = Math.Max(Minimum, Math.Min(Maximum, value));
                if (clamped == _value)
                    return;

                _value = clamped;
                if (ValueChanged != null)
                    ValueChanged(_value);
            }
        }

        public event Action<double> ValueChanged;
    }
}
