// Stand-in of Silverlight for Windows Phone: elements keep their properties and children; no layout, no drawing.
using System.Collections.Generic;
using System.Windows.Input;
using System.Windows.Media;

namespace System.Windows
{
    public delegate void RoutedEventHandler(object sender, RoutedEventArgs e);

    public delegate void SizeChangedEventHandler(object sender, SizeChangedEventArgs e);

    public class RoutedEventArgs : EventArgs
    {
        public object OriginalSource { get; set; }
    }

    public class SizeChangedEventArgs : RoutedEventArgs
    {
        public SizeChangedEventArgs(Size previousSize, Size newSize)
        {
            PreviousSize = previousSize;
            NewSize = newSize;
        }

        public Size PreviousSize { get; private set; }

        public Size NewSize { get; private set; }
    }

    public partial class UIElement : DependencyObject
    {
        public UIElement()
        {
            Opacity = 1.0;
            IsHitTestVisible = true;
        }

        private Visibility _visibility;
        private bool _isHitTestVisible;

        public Visibility Visibility
        {
            get { return _visibility; }
            set
            {
                VerifyAccess();
                _visibility = value;
            }
        }

        public double Opacity { get; set; }

        public bool IsHitTestVisible
        {
            get { return _isHitTestVisible; }
            set
            {
                VerifyAccess();
                _isHitTestVisible = value;
            }
        }

        public Transform RenderTransform { get; set; }

        public Point RenderTransformOrigin { get; set; }

        public Geometry Clip { get; set; }

        public CacheMode CacheMode { get; set; }

        /// <summary>
        /// With no layout pass, the element's actual size.
        /// </summary>
        public Size RenderSize
        {
            get
            {
                FrameworkElement element = this as FrameworkElement;
                return element != null ? new Size(element.ActualWidth, element.ActualHeight) : new Size();
            }
        }

        /// <summary>
        /// DesiredSize has a public setter in this stub; in Silverlight it is read-only and set by
        /// Measure.
        /// </summary>
        public Size DesiredSize { get; set; }

        public event MouseButtonEventHandler MouseLeftButtonDown;

        public event MouseButtonEventHandler MouseLeftButtonUp;

        public event MouseEventHandler MouseMove;

        /// <summary>
        /// UpdateLayout, Measure, Arrange and both Invalidate methods have empty bodies in this
        /// stub, so no layout runs, unlike Silverlight, which measures and arranges the element
        /// tree.
        /// </summary>
        public void UpdateLayout()
        {
        }

        public void Measure(Size availableSize)
        {
        }

        public void Arrange(Rect finalRect)
        {
        }

        /// <summary>
        /// Always returns true in this stub, unlike Silverlight, where capture can be refused and
        /// false is returned.
        /// </summary>
        public bool CaptureMouse()
        {
            return true;
        }

        public void ReleaseMouseCapture()
        {
        }

        public void InvalidateArrange()
        {
        }

        public void InvalidateMeasure()
        {
        }

        /// <summary>
        /// The host's touches: raise the element's mouse and gesture events.
        /// </summary>
        public void RaiseMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            if (MouseLeftButtonDown != null)
            {
                MouseLeftButtonDown(this, e);
            }
        }

        public void RaiseMouseMove(MouseEventArgs e)
        {
            if (MouseMove != null)
            {
                MouseMove(this, e);
            }
        }

        public void RaiseMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            if (MouseLeftButtonUp != null)
            {
                MouseLeftButtonUp(this, e);
            }
        }
    }

    public partial class FrameworkElement : UIElement
    {
        private ResourceDictionary _resources;
        private double _width = double.NaN;
        private double _height = double.NaN;
        private object _dataContext;

        public FrameworkElement()
        {
            MaxWidth = double.PositiveInfinity;
            MaxHeight = double.PositiveInfinity;
        }

        public string Name { get; set; }

        public object Tag { get; set; }

        public object DataContext
        {
            get { return _dataContext; }
            set
            {
                _dataContext = value;
                ApplyDataContext(this, value);
            }
        }

        public Style Style { get; set; }

        public Thickness Margin { get; set; }

        public HorizontalAlignment HorizontalAlignment { get; set; }

        public VerticalAlignment VerticalAlignment { get; set; }

        public double MinWidth { get; set; }

        public double MinHeight { get; set; }

        public double MaxWidth { get; set; }

        public double MaxHeight { get; set; }

        /// <summary>
        /// The element that holds this one (a panel, a content control or a border).
        /// </summary>
        public DependencyObject Parent { get; internal set; }

        public ResourceDictionary Resources
        {
            get { return _resources ?? (_resources = new ResourceDictionary()); }
            set { _resources = value; }
        }

        public double Width
        {
            get { return _width; }
            set
            {
                Size old = CurrentSize;
                _width = value;
                OnSizeMaybeChanged(old);
            }
        }

        public double Height
        {
            get { return _height; }
            set
            {
                Size old = CurrentSize;
                _height = value;
                OnSizeMaybeChanged(old);
            }
        }

        /// <summary>
        /// Width where it is set, else the parent's (the page is 480x800).
        /// </summary>
        public virtual double ActualWidth
        {
            get
            {
                if (!double.IsNaN(_width))
                {
                    return _width;
                }

                FrameworkElement parent = Parent as FrameworkElement;
                return parent != null ? parent.ActualWidth : 0;
            }
        }

        public virtual double ActualHeight
        {
            get
            {
                if (!double.IsNaN(_height))
                {
                    return _height;
                }

                FrameworkElement parent = Parent as FrameworkElement;
                return parent != null ? parent.ActualHeight : 0;
            }
        }

        private Size CurrentSize
        {
            get { return new Size(ActualWidth, ActualHeight); }
        }

        public event RoutedEventHandler Loaded;

        public event RoutedEventHandler Unloaded;

        public event SizeChangedEventHandler SizeChanged;

        public event EventHandler LayoutUpdated;

        public object FindName(string name)
        {
            return NameScope.Find(this, name);
        }

        protected void RaiseSizeChanged(Size old)
        {
            OnSizeMaybeChanged(old);
        }

        /// <summary>
        /// Called straight from the Width and Height setters, so SizeChanged fires at once when the
        /// actual size changes, unlike Silverlight, which raises SizeChanged after a layout pass.
        /// </summary>
        private void OnSizeMaybeChanged(Size old)
        {
            Size now = CurrentSize;

            if ((old.Width != now.Width || old.Height != now.Height) && SizeChanged != null)
            {
                SizeChanged(this, new SizeChangedEventArgs(old, now));
            }
        }

        public void RaiseLoaded()
        {
            if (Loaded != null)
            {
                Loaded(this, new RoutedEventArgs { OriginalSource = this });
            }
        }

        public void RaiseUnloaded()
        {
            if (Unloaded != null)
            {
                Unloaded(this, new RoutedEventArgs { OriginalSource = this });
            }
        }
    }

    public class Style
    {
        public Style()
        {
        }

        public Style(Type targetType)
        {
            TargetType = targetType;
        }

        public Type TargetType { get; set; }
    }

    public class ResourceDictionary : Dictionary<object, object>
    {
        public new object this[object key]
        {
            get
            {
                object value;
                return TryGetValue(key, out value) ? value : null;
            }
            set { base[key] = value; }
        }
    }

    /// <summary>
    /// Names registered in a tree: a name is looked up in the element's own table and then down the
    /// tree of children the element holds.
    /// </summary>
    public static class NameScope
    {
        private static readonly System.Runtime.CompilerServices.ConditionalWeakTable<DependencyObject, Dictionary<string, object>> Scopes =
            new System.Runtime.CompilerServices.ConditionalWeakTable<DependencyObject, Dictionary<string, object>>();

        public static void Register(DependencyObject scope, string name, object element)
        {
            Scopes.GetOrCreateValue(scope)[name] = element;
        }

        public static object Find(DependencyObject start, string name)
        {
            Dictionary<string, object> table;

            if (Scopes.TryGetValue(start, out table) && table.ContainsKey(name))
            {
                return table[name];
            }

            FrameworkElement element = start as FrameworkElement;

            if (element != null && element.Name == name)
            {
                return element;
            }

            foreach (DependencyObject child in LogicalChildren.Of(start))
            {
                object found = Find(child, name);

                if (found != null)
                {
                    return found;
                }
            }

            return null;
        }
    }

    /// <summary>
    /// What an element holds: a panel's children, a content control's content, a border's child.
    /// </summary>
    public static class LogicalChildren
    {
        public static IEnumerable<DependencyObject> Of(DependencyObject element)
        {
            IHasLogicalChildren holder = element as IHasLogicalChildren;
            return holder != null ? holder.LogicalChildren : new DependencyObject[0];
        }
    }

    public interface IHasLogicalChildren
    {
        IEnumerable<DependencyObject> LogicalChildren { get; }
    }
}

namespace System.Windows
{
    public partial class FrameworkElement
    {
        /// <summary>
        /// Hooks raised when an element joins or leaves a parent; the XAML/tree part of the stand-in
        /// raises Loaded and Unloaded from here.
        /// </summary>
        internal static void Adopt(FrameworkElement owner, UIElement child)
        {
            FrameworkElement element = child as FrameworkElement;

            if (element != null)
            {
                element.Parent = owner;
                OnAttached(owner, element);
            }
        }

        internal static void Release(UIElement child)
        {
            FrameworkElement element = child as FrameworkElement;

            if (element != null)
            {
                FrameworkElement old = element.Parent as FrameworkElement;
                element.Parent = null;
                OnDetached(old, element);
            }
        }

        static partial void OnAttached(FrameworkElement owner, FrameworkElement child);

        static partial void OnDetached(FrameworkElement owner, FrameworkElement child);
    }
}
