/*
 * Describes each property's default value and how an incoming value is normalized before use. The
 * non-generic base stores the default as an object and exposes FixValue(object). The generic layer
 * casts that object to T and forwards it to a typed FixValue, which by default returns the value
 * unchanged. Scalar configurations keep a minimum and maximum that their overrides clamp to, and
 * the string configuration maps null to empty and truncates to a maximum length. Enum, boolean and
 * color configurations only carry a default.
 */
namespace WP7.Cydemex.PropertyModel
{
    using System;
    using System.Windows;
    using System.Windows.Media;

    public abstract class PropertyConfiguration
    {
        private object _defaultValue;

        protected PropertyConfiguration(object defaultValue)
        {
            _defaultValue = defaultValue;
        }

        public abstract object FixValue(object value);

        public object DefaultValue
        {
            get { return _defaultValue; }
        }
    }

    public abstract class PropertyConfiguration<T> : PropertyConfiguration
    {
        protected PropertyConfiguration(T defaultValue)
            : base(defaultValue)
        {
        }

        /// <summary>
        /// Bridges the untyped entry point to the typed overload that subclasses override, so
        /// callers holding only the base type still get the subclass's normalization.
        /// </summary>
        public override object FixValue(object value)
        {
            // The cast throws if value is not a T, so callers must pass the matching type; for a
            // reference type such as string, a null reaches the typed overload.
            return FixValue((T)value);
        }

        public virtual T FixValue(T value)
        {
            return value;
        }

        /// <summary>
        /// Hides rather than overrides the base property, so which one runs depends on the static
        /// type of the reference; both read the same stored object.
        /// </summary>
        public new T DefaultValue
        {
            get { return (T)base.DefaultValue; }
        }
    }

    public class EnumPropertyConfiguration<T> : PropertyConfiguration<T>
    {
        public EnumPropertyConfiguration(T defaultValue)
            : base(defaultValue)
        {
            // T has no enum constraint, so the check is made on the runtime default and a non-enum
            // value fails at construction.
            if (!(defaultValue is Enum))
            {
                throw new ArgumentException();
            }
        }
    }

    public abstract class ScalarPropertyConfiguration<T> : PropertyConfiguration<T>
        where T : struct
    {
        private T _minValue;
        private T _maxValue;

        /// <summary>
        /// The bounds are stored exactly as given and are read by the FixValue overrides on every
        /// call.
        /// </summary>
        protected ScalarPropertyConfiguration(T defaultValue, T minValue, T maxValue)
            : base(defaultValue)
        {
            _minValue = minValue;
            _maxValue = maxValue;
        }

        public T MinValue
        {
            get { return _minValue; }
        }

        public T MaxValue
        {
            get { return _maxValue; }
        }
    }

    public class PointPropertyConfiguration : ScalarPropertyConfiguration<Point>
    {
        /// <summary>
        /// With no bounds given, the range spans every finite double on both axes, so only
        /// infinities are clamped.
        /// </summary>
        public PointPropertyConfiguration(Point defaultValue)
            : this(defaultValue, new Point(double.MinValue, double.MinValue), new Point(double.MaxValue, double.MaxValue))
        {
        }

        public PointPropertyConfiguration(Point defaultValue, Point minValue, Point maxValue)
            : base(defaultValue, minValue, maxValue)
        {
        }

        public override Point FixValue(Point value)
        {
            Point min = MinValue;
            Point max = MaxValue;

            // Each axis is clamped on its own: with min (0,0), max (10,10) and value (-5,20), X
            // becomes 0, giving (0,20), then Y becomes 10, giving (0,10).
            if (value.X < min.X)
            {
                value = new Point(min.X, value.Y);
            }
            else if (value.X > max.X)
            {
                value = new Point(max.X, value.Y);
            }

            if (value.Y < min.Y)
            {
                value = new Point(value.X, min.Y);
            }
            else if (value.Y > max.Y)
            {
                value = new Point(value.X, max.Y);
            }

            return value;
        }
    }

    public class DoublePropertyConfiguration : ScalarPropertyConfiguration<double>
    {
        public DoublePropertyConfiguration(double defaultValue)
            : this(defaultValue, double.MinValue, double.MaxValue)
        {
        }

        public DoublePropertyConfiguration(double defaultValue, double minValue, double maxValue)
            : base(defaultValue, minValue, maxValue)
        {
        }

        public override double FixValue(double value)
        {
            double min = MinValue;
            double max = MaxValue;

            // Example: with min 0 and max 1, 1.5 becomes 1 and -2 becomes 0; NaN fails both
            // comparisons and is returned unchanged.
            if (value < min)
            {
                value = min;
            }
            else if (value > max)
            {
                value = max;
            }

            return value;
        }
    }

    public class StringPropertyConfiguration : PropertyConfiguration<string>
    {
        private int _maxLength;

        public StringPropertyConfiguration(string defaultValue)
            : this(defaultValue, int.MaxValue)
        {
        }

        public StringPropertyConfiguration(string defaultValue, int maxLength)
            : base(defaultValue)
        {
            _maxLength = maxLength;
        }

        public int MaxLength
        {
            get { return _maxLength; }
        }

        public override string FixValue(string value)
        {
            // Null becomes an empty string, not the configured default, so the result is never
            // null.
            if (value == null)
            {
                return string.Empty;
            }
            else
            {
                // Example: with a maximum length of 3, "abcdef" becomes "abc"; strings at or under
                // the limit are returned as they are.
                if (value.Length > _maxLength)
                {
                    value = value.Substring(0, _maxLength);
                }

                return value;
            }
        }
    }

    public class BooleanPropertyConfiguration : PropertyConfiguration<bool>
    {
        /// <summary>
        /// There is no FixValue override, so any value passes through unchanged.
        /// </summary>
        public BooleanPropertyConfiguration(bool defaultValue)
            : base(defaultValue)
        {
        }
    }

    public class Int32PropertyConfiguration : ScalarPropertyConfiguration<Int32>
    {
        public Int32PropertyConfiguration(Int32 defaultValue)
            : this(defaultValue, Int32.MinValue, Int32.MaxValue)
        {
        }

        public Int32PropertyConfiguration(Int32 defaultValue, Int32 minValue, Int32 maxValue)
            : base(defaultValue, minValue, maxValue)
        {
        }

        /// <summary>
        /// Clamping works the same way as for doubles; with the single-argument constructor the
        /// bounds are the full Int32 range, so no value changes.
        /// </summary>
        public override Int32 FixValue(Int32 value)
        {
            Int32 min = MinValue;
            Int32 max = MaxValue;

            if (value < min)
            {
                value = min;
            }
            else if (value > max)
            {
                value = max;
            }

            return value;
        }
    }

    public class ColorPropertyConfiguration : PropertyConfiguration<Color>
    {
        /// <summary>
        /// As with booleans, FixValue is inherited and returns the color unchanged.
        /// </summary>
        public ColorPropertyConfiguration(Color defaultValue)
            : base(defaultValue)
        {
        }
    }
}
