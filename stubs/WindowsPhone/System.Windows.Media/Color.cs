// Stand-in of Silverlight for Windows Phone: colours, brushes and fonts hold their values.
using System.Collections.Generic;
using System.Globalization;

namespace System.Windows.Media
{
    public struct Color : IEquatable<Color>
    {
        public byte A { get; set; }

        public byte R { get; set; }

        public byte G { get; set; }

        public byte B { get; set; }

        public static Color FromArgb(byte a, byte r, byte g, byte b)
        {
            return new Color { A = a, R = r, G = g, B = b };
        }

        public bool Equals(Color other)
        {
            return A == other.A && R == other.R && G == other.G && B == other.B;
        }

        public override bool Equals(object obj)
        {
            return obj is Color && Equals((Color)obj);
        }

        public override int GetHashCode()
        {
            return (A << 24) | (R << 16) | (G << 8) | B;
        }

        public static bool operator ==(Color a, Color b)
        {
            return a.Equals(b);
        }

        public static bool operator !=(Color a, Color b)
        {
            return !a.Equals(b);
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "#{0:X2}{1:X2}{2:X2}{3:X2}", A, R, G, B);
        }
    }

    public static class Colors
    {
        public static Color Black { get { return Color.FromArgb(255, 0, 0, 0); } }

        public static Color Blue { get { return Color.FromArgb(255, 0, 0, 255); } }

        public static Color Brown { get { return Color.FromArgb(255, 165, 42, 42); } }

        public static Color Cyan { get { return Color.FromArgb(255, 0, 255, 255); } }

        public static Color DarkGray { get { return Color.FromArgb(255, 169, 169, 169); } }

        public static Color Gray { get { return Color.FromArgb(255, 128, 128, 128); } }

        public static Color Green { get { return Color.FromArgb(255, 0, 128, 0); } }

        public static Color LightGray { get { return Color.FromArgb(255, 211, 211, 211); } }

        public static Color Magenta { get { return Color.FromArgb(255, 255, 0, 255); } }

        public static Color Orange { get { return Color.FromArgb(255, 255, 165, 0); } }

        public static Color Purple { get { return Color.FromArgb(255, 128, 0, 128); } }

        public static Color Red { get { return Color.FromArgb(255, 255, 0, 0); } }

        public static Color Transparent { get { return Color.FromArgb(0, 255, 255, 255); } }

        public static Color White { get { return Color.FromArgb(255, 255, 255, 255); } }

        public static Color Yellow { get { return Color.FromArgb(255, 255, 255, 0); } }
    }

    public class Brush : DependencyObject
    {
        public Brush()
        {
            Opacity = 1.0;
        }

        public double Opacity { get; set; }
    }

    public class SolidColorBrush : Brush
    {
        public SolidColorBrush()
        {
        }

        public SolidColorBrush(Color color)
        {
            Color = color;
        }

        public Color Color { get; set; }
    }

    public class GradientStop : DependencyObject
    {
        public Color Color { get; set; }

        public double Offset { get; set; }
    }

    public class GradientStopCollection : List<GradientStop>
    {
    }

    public class GradientBrush : Brush
    {
        public GradientBrush()
        {
            GradientStops = new GradientStopCollection();
        }

        public GradientStopCollection GradientStops { get; set; }
    }

    public class LinearGradientBrush : GradientBrush
    {
        public LinearGradientBrush()
        {
            EndPoint = new Point(1, 1);
        }

        public Point StartPoint { get; set; }

        public Point EndPoint { get; set; }
    }

    public class FontFamily
    {
        public FontFamily(string familyName)
        {
            Source = familyName;
        }

        public string Source { get; private set; }

        public override bool Equals(object obj)
        {
            FontFamily other = obj as FontFamily;
            return other != null && other.Source == Source;
        }

        public override int GetHashCode()
        {
            return Source == null ? 0 : Source.GetHashCode();
        }

        public override string ToString()
        {
            return Source;
        }
    }

    public struct FontWeight
    {
        internal FontWeight(int weight) : this()
        {
            Weight = weight;
        }

        public int Weight { get; private set; }

        public override string ToString()
        {
            return Weight >= 700 ? "Bold" : "Normal";
        }
    }

    public static class FontWeights
    {
        public static FontWeight Thin { get { return new FontWeight(100); } }

        public static FontWeight Light { get { return new FontWeight(300); } }

        public static FontWeight Normal { get { return new FontWeight(400); } }

        public static FontWeight SemiBold { get { return new FontWeight(600); } }

        public static FontWeight Bold { get { return new FontWeight(700); } }

        public static FontWeight Black { get { return new FontWeight(900); } }
    }

    public struct FontStyle
    {
        internal FontStyle(bool italic) : this()
        {
            IsItalic = italic;
        }

        public bool IsItalic { get; private set; }

        public override string ToString()
        {
            return IsItalic ? "Italic" : "Normal";
        }
    }

    public static class FontStyles
    {
        public static FontStyle Normal { get { return new FontStyle(false); } }

        public static FontStyle Italic { get { return new FontStyle(true); } }
    }

    public enum Stretch
    {
        None,
        Fill,
        Uniform,
        UniformToFill
    }

    public class ImageSource : DependencyObject
    {
    }

    public class Geometry : DependencyObject
    {
    }

    public class RectangleGeometry : Geometry
    {
        public Rect Rect { get; set; }
    }

    public class CacheMode : DependencyObject
    {
    }

    public class BitmapCache : CacheMode
    {
    }
}

namespace System.Windows.Media
{
    public enum FillRule
    {
        EvenOdd,
        Nonzero
    }

    public class GeometryGroup : Geometry
    {
        public GeometryGroup()
        {
            Children = new GeometryCollection();
        }

        public GeometryCollection Children { get; set; }

        public FillRule FillRule { get; set; }
    }

    public class GeometryCollection : List<Geometry>
    {
    }
}
