// Stand-in of Silverlight for Windows Phone: the basic controls and panels hold their values and children.
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;

namespace System.Windows.Controls
{
    public enum Orientation
    {
        Vertical,
        Horizontal
    }

    /// <summary>
    /// Children of a panel: adding sets the child's Parent, removing clears it.
    /// </summary>
    public class UIElementCollection : Collection<UIElement>
    {
        private readonly FrameworkElement _owner;

        public UIElementCollection(FrameworkElement owner)
        {
            _owner = owner;
        }

        protected override void InsertItem(int index, UIElement item)
        {
            _owner.VerifyAccess();
            base.InsertItem(index, item);
            FrameworkElement.Adopt(_owner, item);
        }

        protected override void SetItem(int index, UIElement item)
        {
            _owner.VerifyAccess();
            FrameworkElement.Release(this[index]);
            base.SetItem(index, item);
            FrameworkElement.Adopt(_owner, item);
        }

        protected override void RemoveItem(int index)
        {
            _owner.VerifyAccess();
            UIElement item = this[index];
            base.RemoveItem(index);
            FrameworkElement.Release(item);
        }

        protected override void ClearItems()
        {
            _owner.VerifyAccess();
            List<UIElement> old = this.ToList();
            base.ClearItems();
            old.ForEach(FrameworkElement.Release);
        }
    }

    public partial class Control : FrameworkElement
    {
        public Control()
        {
            IsEnabled = true;
            FontSize = 20;
        }

        public Brush Foreground { get; set; }

        public Brush Background { get; set; }

        public Brush BorderBrush { get; set; }

        public Thickness BorderThickness { get; set; }

        public Thickness Padding { get; set; }

        public FontFamily FontFamily { get; set; }

        public double FontSize { get; set; }

        public FontWeight FontWeight { get; set; }

        public FontStyle FontStyle { get; set; }

        public bool IsEnabled { get; set; }

        public bool IsTabStop { get; set; }

        public HorizontalAlignment HorizontalContentAlignment { get; set; }

        public VerticalAlignment VerticalContentAlignment { get; set; }

        public ControlTemplate Template { get; set; }

        /// <summary>
        /// Always true in this stub, and no element takes focus; in Silverlight, Focus returns
        /// false when focus could not be set, such as on a disabled control.
        /// </summary>
        public bool Focus()
        {
            return true;
        }
    }

    /// <summary>
    /// Empty in this stub, unlike Silverlight's ControlTemplate, which carries the visual tree that
    /// a control is drawn with.
    /// </summary>
    public class ControlTemplate
    {
    }

    /// <summary>
    /// Empty here as well; Silverlight's DataTemplate builds its elements through LoadContent,
    /// which this stub lacks.
    /// </summary>
    public class DataTemplate
    {
    }

    public partial class ContentControl : Control, IHasLogicalChildren
    {
        private object _content;

        public object Content
        {
            get { return _content; }
            set
            {
                Release(_content as UIElement);
                _content = value;
                Adopt(this, _content as UIElement);
            }
        }

        public DataTemplate ContentTemplate { get; set; }

        public IEnumerable<DependencyObject> LogicalChildren
        {
            get
            {
                DependencyObject content = _content as DependencyObject;
                return content != null ? new[] { content } : new DependencyObject[0];
            }
        }
    }

    public partial class UserControl : Control, IHasLogicalChildren
    {
        private UIElement _content;

        public UIElement Content
        {
            get { return _content; }
            set
            {
                Release(_content);
                _content = value;
                Adopt(this, _content);
            }
        }

        public IEnumerable<DependencyObject> LogicalChildren
        {
            get { return _content != null ? new DependencyObject[] { _content } : new DependencyObject[0]; }
        }
    }

    public partial class Panel : FrameworkElement, IHasLogicalChildren
    {
        public Panel()
        {
            Children = new UIElementCollection(this);
        }

        public UIElementCollection Children { get; private set; }

        public Brush Background { get; set; }

        public IEnumerable<DependencyObject> LogicalChildren
        {
            get { return Children.Cast<DependencyObject>(); }
        }
    }

    public class RowDefinition : DependencyObject
    {
        public RowDefinition()
        {
            Height = new GridLength(1, GridUnitType.Star);
        }

        public GridLength Height { get; set; }
    }

    public class ColumnDefinition : DependencyObject
    {
        public ColumnDefinition()
        {
            Width = new GridLength(1, GridUnitType.Star);
        }

        public GridLength Width { get; set; }
    }

    public partial class Grid : Panel
    {
        public static readonly DependencyProperty RowProperty = DependencyProperty.RegisterAttached("Row", typeof(int), typeof(Grid), null);
        public static readonly DependencyProperty ColumnProperty = DependencyProperty.RegisterAttached("Column", typeof(int), typeof(Grid), null);
        public static readonly DependencyProperty RowSpanProperty = DependencyProperty.RegisterAttached("RowSpan", typeof(int), typeof(Grid), new PropertyMetadata(1));
        public static readonly DependencyProperty ColumnSpanProperty = DependencyProperty.RegisterAttached("ColumnSpan", typeof(int), typeof(Grid), new PropertyMetadata(1));

        public Grid()
        {
            RowDefinitions = new List<RowDefinition>();
            ColumnDefinitions = new List<ColumnDefinition>();
        }

        public List<RowDefinition> RowDefinitions { get; private set; }

        public List<ColumnDefinition> ColumnDefinitions { get; private set; }

        public static void SetRow(FrameworkElement element, int value)
        {
            element.SetValue(RowProperty, value);
        }

        public static int GetRow(FrameworkElement element)
        {
            return (int)element.GetValue(RowProperty);
        }

        public static void SetColumn(FrameworkElement element, int value)
        {
            element.SetValue(ColumnProperty, value);
        }

        public static void SetRowSpan(FrameworkElement element, int value)
        {
            element.SetValue(RowSpanProperty, value);
        }

        public static void SetColumnSpan(FrameworkElement element, int value)
        {
            element.SetValue(ColumnSpanProperty, value);
        }
    }

    public enum GridUnitType
    {
        Auto,
        Pixel,
        Star
    }

    public struct GridLength
    {
        public GridLength(double pixels) : this(pixels, GridUnitType.Pixel)
        {
        }

        public GridLength(double value, GridUnitType type) : this()
        {
            Value = value;
            GridUnitType = type;
        }

        public static GridLength Auto
        {
            get { return new GridLength(1, GridUnitType.Auto); }
        }

        public double Value { get; private set; }

        public GridUnitType GridUnitType { get; private set; }
    }

    public partial class Canvas : Panel
    {
        public static readonly DependencyProperty LeftProperty = DependencyProperty.RegisterAttached("Left", typeof(double), typeof(Canvas), null);
        public static readonly DependencyProperty TopProperty = DependencyProperty.RegisterAttached("Top", typeof(double), typeof(Canvas), null);
        public static readonly DependencyProperty ZIndexProperty = DependencyProperty.RegisterAttached("ZIndex", typeof(int), typeof(Canvas), null);

        public static void SetLeft(UIElement element, double length)
        {
            element.SetValue(LeftProperty, length);
        }

        public static double GetLeft(UIElement element)
        {
            return (double)element.GetValue(LeftProperty);
        }

        public static void SetTop(UIElement element, double length)
        {
            element.SetValue(TopProperty, length);
        }

        public static double GetTop(UIElement element)
        {
            return (double)element.GetValue(TopProperty);
        }

        public static void SetZIndex(UIElement element, int value)
        {
            element.SetValue(ZIndexProperty, value);
        }

        public static int GetZIndex(UIElement element)
        {
            return (int)element.GetValue(ZIndexProperty);
        }
    }

    public partial class StackPanel : Panel
    {
        public Orientation Orientation { get; set; }
    }

    public partial class Border : FrameworkElement, IHasLogicalChildren
    {
        private UIElement _child;

        public UIElement Child
        {
            get { return _child; }
            set
            {
                Release(_child);
                _child = value;
                Adopt(this, _child);
            }
        }

        public Brush Background { get; set; }

        public Brush BorderBrush { get; set; }

        public Thickness BorderThickness { get; set; }

        public CornerRadius CornerRadius { get; set; }

        public Thickness Padding { get; set; }

        public IEnumerable<DependencyObject> LogicalChildren
        {
            get { return _child != null ? new DependencyObject[] { _child } : new DependencyObject[0]; }
        }
    }

    public partial class Image : FrameworkElement
    {
        private ImageSource _source;

        public Image()
        {
            Stretch = Stretch.Uniform;
        }

        public Stretch Stretch { get; set; }

        public ImageSource Source
        {
            get { return _source; }
            set
            {
                VerifyAccess();
                // The setter raises SizeChanged at once, with the size read before the change;
                // Silverlight raises SizeChanged after a layout pass, not from the Source setter.
                Size old = new Size(ActualWidth, ActualHeight);
                _source = value;
                RaiseSizeChanged(old);
            }
        }

        /// <summary>
        /// With a bitmap source and no Width of its own, the source fitted uniformly into the parent.
        /// </summary>
        public override double ActualWidth
        {
            get { return FittedSize().Width; }
        }

        public override double ActualHeight
        {
            get { return FittedSize().Height; }
        }

        /// <summary>
        /// The fit is always uniform, whatever Stretch holds, while Silverlight sizes an Image
        /// through layout and its Stretch mode.
        /// </summary>
        private Size FittedSize()
        {
            Size box = new Size(base.ActualWidth, base.ActualHeight);
            System.Windows.Media.Imaging.BitmapSource bitmap = _source as System.Windows.Media.Imaging.BitmapSource;

            if (bitmap == null || bitmap.PixelWidth == 0 || bitmap.PixelHeight == 0 || !double.IsNaN(Width) && !double.IsNaN(Height))
            {
                return box;
            }

            if (Parent == null && double.IsNaN(Width) && double.IsNaN(Height))
            {
                return new Size(bitmap.PixelWidth, bitmap.PixelHeight);
            }

            // Example: a 200x100 bitmap in a 100x100 box gives scale min(0.5, 1) = 0.5, so the
            // size is 100x50. With no parent and neither Width nor Height set, the same image
            // reports 200x100 instead.
            double scale = Math.Min(box.Width / bitmap.PixelWidth, box.Height / bitmap.PixelHeight);
            return new Size(bitmap.PixelWidth * scale, bitmap.PixelHeight * scale);
        }
    }

    public partial class TextBlock : FrameworkElement
    {
        public TextBlock()
        {
            FontSize = 20;
            Text = string.Empty;
        }

        public string Text { get; set; }

        public FontFamily FontFamily { get; set; }

        public double FontSize { get; set; }

        public FontWeight FontWeight { get; set; }

        public FontStyle FontStyle { get; set; }

        public Brush Foreground { get; set; }

        public TextWrapping TextWrapping { get; set; }

        public TextAlignment TextAlignment { get; set; }

        public Thickness Padding { get; set; }
    }
}
