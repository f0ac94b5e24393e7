// Stand-in of Silverlight's data binding, only its plainest form: a property marked {Binding} takes the DataContext its element inherits.
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace System.Windows
{
    public partial class FrameworkElement
    {
        private static readonly ConditionalWeakTable<FrameworkElement, List<PropertyInfo>> Bindings =
            new ConditionalWeakTable<FrameworkElement, List<PropertyInfo>>();

        internal static void BindToDataContext(FrameworkElement element, PropertyInfo property)
        {
            if (property != null)
            {
                Bindings.GetOrCreateValue(element).Add(property);
            }
        }

        /// <summary>
        /// Hands a DataContext set on an element down to its bound properties and those of the
        /// elements it holds, stopping where one has a DataContext of its own.
        /// </summary>
        private static void ApplyDataContext(DependencyObject element, object dataContext)
        {
            FrameworkElement frameworkElement = element as FrameworkElement;
            List<PropertyInfo> properties;

            if (frameworkElement != null && Bindings.TryGetValue(frameworkElement, out properties))
            {
                foreach (PropertyInfo property in properties)
                {
                    property.SetValue(frameworkElement, dataContext, null);
                }
            }

            foreach (DependencyObject child in LogicalChildren.Of(element))
            {
                FrameworkElement childElement = child as FrameworkElement;

                if (childElement == null || childElement.DataContext == null)
                {
                    ApplyDataContext(child, dataContext);
                }
            }
        }
    }
}
