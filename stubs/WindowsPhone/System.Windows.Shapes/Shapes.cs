// Stand-in of Silverlight for Windows Phone: shapes keep their brushes; nothing is drawn.
using System.Windows.Media;

namespace System.Windows.Shapes
{
    public abstract class Shape : FrameworkElement
    {
        public Brush Fill { get; set; }

        public Brush Stroke { get; set; }

        public double StrokeThickness { get; set; }
    }

    public class Rectangle : Shape
    {
    }
}
