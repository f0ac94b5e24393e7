// Stand-in of Silverlight's visual tree walk: an element's parent is the element that holds it.
namespace System.Windows.Media
{
    public static class VisualTreeHelper
    {
        public static DependencyObject GetParent(DependencyObject reference)
        {
            FrameworkElement element = reference as FrameworkElement;
            return element != null ? element.Parent : null;
        }
    }
}
