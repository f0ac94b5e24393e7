// Stand-in of Silverlight for Windows Phone: reads a component's embedded XAML and builds its elements by reflection.
using System.Collections;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Controls;
using System.Windows.Media;
using System.Xml.Linq;

namespace System.Windows.Markup
{
    /// <summary>
    /// Creates each element by its type name and xmlns, sets attribute values, wires event attributes
    /// to the component's methods, registers x:Name in the component's name table and adds children,
    /// content and resources. Markup extensions (but a plain {Binding}), unknown attributes and unknown
    /// element types are skipped.
    /// </summary>
    internal class XamlLoader
    {
        private const string PresentationNamespace = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";
        private const string XamlNamespace = "http://schemas.microsoft.com/winfx/2006/xaml";

        /// <summary>
        /// Assemblies of the phone and its toolkits that the stand-in assembly takes the place of.
        /// </summary>
        private static readonly string[] StandInAssemblies = { "Microsoft.Phone", "System.Windows", "Microsoft.Expression", "System.Device" };

        /// <summary>
        /// Where an element's children go when it names no property for them.
        /// </summary>
        private static readonly string[] ContentProperties = { "Children", "Items", "Content", "Child" };

        private readonly object _component;

        private XamlLoader(object component)
        {
            _component = component;
        }

        public static void Load(object component, Uri resourceLocator)
        {
            string[] parts = resourceLocator.OriginalString.TrimStart('/').Split(new[] { ";component/" }, 2, StringSplitOptions.None);

            if (parts.Length != 2)
            {
                throw new ArgumentException("Not a component pack URI: " + resourceLocator);
            }

            Assembly assembly = FindAssembly(parts[0]);
            string wanted = Normalize(parts[1]);
            string resource = assembly.GetManifestResourceNames().FirstOrDefault(name => Normalize(name) == wanted);

            if (resource == null)
            {
                throw new IOException("No embedded XAML " + parts[1] + " in " + assembly.GetName().Name);
            }

            XDocument document;

            using (Stream stream = assembly.GetManifestResourceStream(resource))
            {
                document = XDocument.Load(stream);
            }

            new XamlLoader(component).Apply(component, document.Root);
        }

        private static string Normalize(string path)
        {
            return path.Replace('\\', '/').TrimStart('/').ToLowerInvariant();
        }

        private static Assembly FindAssembly(string name)
        {
            // A name starting with one of these prefixes resolves to the stub assembly, where
            // Silverlight would load the named assembly itself.
            if (StandInAssemblies.Any(prefix => name.StartsWith(prefix, StringComparison.Ordinal)))
            {
                return typeof(UIElement).Assembly;
            }

            return AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetName().Name == name) ?? Assembly.Load(name);
        }

        #region Types

        /// <summary>
        /// The presentation namespace searches System.Windows.* of the stand-in; clr-namespace names
        /// the namespace and, with assembly=, the assembly (else the component's).
        /// </summary>
        private Type ResolveType(XNamespace xmlns, string name)
        {
            if (xmlns == PresentationNamespace || xmlns == XNamespace.None)
            {
                // Silverlight maps this namespace through the XmlnsDefinition attributes of its
                // assemblies. Here every exported type under a System.Windows namespace counts,
                // and a name found in several namespaces resolves to the shortest one, so
                // System.Windows.X wins over System.Windows.Controls.X.
                return typeof(UIElement).Assembly.GetExportedTypes()
                    .Where(t => t.Name == name && t.Namespace != null && t.Namespace.StartsWith("System.Windows", StringComparison.Ordinal))
                    .OrderBy(t => t.Namespace.Length)
                    .FirstOrDefault();
            }

            string uri = xmlns.NamespaceName;

            if (!uri.StartsWith("clr-namespace:", StringComparison.Ordinal))
            {
                return null;
            }

            string[] parts = uri.Substring("clr-namespace:".Length).Split(';');
            Assembly assembly = _component.GetType().Assembly;

            if (parts.Length > 1 && parts[1].StartsWith("assembly=", StringComparison.Ordinal))
            {
                assembly = FindAssembly(parts[1].Substring("assembly=".Length));
            }

            return assembly.GetType(parts[0] + "." + name);
        }

        private static PropertyInfo FindProperty(Type type, string name)
        {
            for (; type != null; type = type.BaseType)
            {
                PropertyInfo property = type.GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);

                if (property != null && property.GetIndexParameters().Length == 0)
                {
                    return property;
                }
            }

            return null;
        }

        private MethodInfo FindHandler(string name)
        {
            for (Type type = _component.GetType(); type != null; type = type.BaseType)
            {
                MethodInfo method = type.GetMethod(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly);

                if (method != null)
                {
                    return method;
                }
            }

            return null;
        }

        #endregion

        #region Elements

        private object Create(XElement element)
        {
            Type type = ResolveType(element.Name.Namespace, element.Name.LocalName);

            if (type == null || type.IsAbstract || type.GetConstructor(Type.EmptyTypes) == null)
            {
                return null;
            }

            object instance = Activator.CreateInstance(type);
            Apply(instance, element);
            return instance;
        }

        /// <summary>
        /// Applies an element's attributes and content to the object made for it (for the root, the
        /// component itself).
        /// </summary>
        private void Apply(object target, XElement element)
        {
            foreach (XAttribute attribute in element.Attributes().Where(a => !a.IsNamespaceDeclaration))
            {
                ApplyAttribute(target, attribute);
            }

            foreach (XElement child in element.Elements())
            {
                string name = child.Name.LocalName;
                int dot = name.IndexOf('.');

                if (dot > 0)
                {
                    ApplyPropertyElement(target, child, name.Substring(0, dot), name.Substring(dot + 1));
                }
                else
                {
                    AddContent(target, child);
                }
            }

            // XAML collapses runs of whitespace inside text content to one space, while here only
            // the ends are trimmed. For example, text of Hello, a line break and three spaces,
            // then world keeps the line break and the spaces in Text, where Silverlight gives
            // "Hello world".
            if (!element.HasElements && !string.IsNullOrWhiteSpace(element.Value))
            {
                PropertyInfo property = FindProperty(target.GetType(), "Text") ?? FindProperty(target.GetType(), "Content");

                if (property != null && property.CanWrite)
                {
                    SetProperty(target, property, element.Value.Trim());
                }
            }
        }

        private void ApplyAttribute(object target, XAttribute attribute)
        {
            string name = attribute.Name.LocalName;
            string value = attribute.Value;

            if (attribute.Name.Namespace == XamlNamespace)
            {
                if (name == "Name")
                {
                    Register(target, value);
                }

                return;
            }

            if (value == "{Binding}" && target is FrameworkElement)
            {
                FrameworkElement.BindToDataContext((FrameworkElement)target, FindProperty(target.GetType(), name));
                return;
            }

            // XAML strips a leading {} escape and uses the rest as a literal. Here the value
            // passes on with the {} still in front, so Text="{}{0}" sets Text to {}{0} rather than
            // {0}.
            if (value.StartsWith("{", StringComparison.Ordinal) && !value.StartsWith("{}", StringComparison.Ordinal))
            {
                return;
            }

            int dot = name.IndexOf('.');

            if (dot > 0)
            {
                XNamespace xmlns = attribute.Name.Namespace == XNamespace.None ? attribute.Parent.GetDefaultNamespace() : attribute.Name.Namespace;
                SetAttached(target, xmlns, name.Substring(0, dot), name.Substring(dot + 1), value);
                return;
            }

            if (attribute.Name.Namespace != XNamespace.None)
            {
                return;
            }

            EventInfo eventInfo = target.GetType().GetEvent(name, BindingFlags.Public | BindingFlags.Instance);

            if (eventInfo != null)
            {
                MethodInfo handler = FindHandler(value);
                Delegate callback = handler != null ? Delegate.CreateDelegate(eventInfo.EventHandlerType, _component, handler, false) : null;

                if (callback != null)
                {
                    eventInfo.AddEventHandler(target, callback);
                }

                return;
            }

            PropertyInfo property = FindProperty(target.GetType(), name);

            if (property != null && property.CanWrite)
            {
                SetProperty(target, property, value);

                if (name == "Name")
                {
                    Register(target, value);
                }
            }
        }

        /// <summary>
        /// x:Name (and Name) go into the component's name table, which FindName reads.
        /// </summary>
        private void Register(object target, string name)
        {
            DependencyObject scope = _component as DependencyObject;

            if (scope != null)
            {
                NameScope.Register(scope, name, target);
            }

            FrameworkElement element = target as FrameworkElement;

            if (element != null && element != _component)
            {
                element.Name = name;
            }
        }

        /// <summary>
        /// Owner.Property="value": the owner's static SetProperty(element, value).
        /// </summary>
        private void SetAttached(object target, XNamespace xmlns, string owner, string name, string value)
        {
            MethodInfo setter = AttachedSetter(target, xmlns, owner, name);
            object converted;

            if (setter != null && TryConvert(value, setter.GetParameters()[1].ParameterType, out converted))
            {
                setter.Invoke(null, new[] { target, converted });
            }
        }

        /// <summary>
        /// The owner's static SetProperty(element, value) that takes the target, or null.
        /// </summary>
        private MethodInfo AttachedSetter(object target, XNamespace xmlns, string owner, string name)
        {
            Type type = ResolveType(xmlns, owner);
            MethodInfo setter = type != null ? type.GetMethod("Set" + name, BindingFlags.Public | BindingFlags.Static) : null;
            bool takesTarget = setter != null && setter.GetParameters().Length == 2 && setter.GetParameters()[0].ParameterType.IsInstanceOfType(target);
            return takesTarget ? setter : null;
        }

        /// <summary>
        /// &lt;Owner.Property&gt;: a collection property takes each child, any other takes the first;
        /// a property the target lacks is an attached one set through the owner's SetProperty.
        /// </summary>
        private void ApplyPropertyElement(object target, XElement element, string owner, string name)
        {
            PropertyInfo property = FindProperty(target.GetType(), name);

            if (property == null)
            {
                object value = element.Elements().Select(Create).FirstOrDefault(v => v != null);
                MethodInfo setter = AttachedSetter(target, element.Name.Namespace, owner, name);

                if (setter != null && value != null)
                {
                    setter.Invoke(null, new[] { target, value });
                }

                return;
            }

            object current = property.GetValue(target);

            if (current is IList || current is IDictionary)
            {
                foreach (XElement child in element.Elements())
                {
                    AddTo(current, child);
                }
            }
            else if (property.CanWrite)
            {
                object value = element.Elements().Select(Create).FirstOrDefault(v => v != null);

                if (value != null && property.PropertyType.IsInstanceOfType(value))
                {
                    property.SetValue(target, value);
                }
                else if (!element.HasElements)
                {
                    SetProperty(target, property, element.Value.Trim());
                }
            }
        }

        /// <summary>
        /// A child element goes to the target's content property: a collection takes it, any other
        /// property is set to it. Targets with none (templates) keep their children unmade.
        /// </summary>
        private void AddContent(object target, XElement child)
        {
            // Silverlight finds an element's content property from its ContentProperty attribute;
            // here these names are tried in order. A Border, lacking Children, Items and Content,
            // gets its child through Child, and a type whose content property has any other name
            // drops the child.
            foreach (string name in ContentProperties)
            {
                PropertyInfo property = FindProperty(target.GetType(), name);

                if (property == null)
                {
                    continue;
                }

                object current = property.GetValue(target);

                if (current is IList)
                {
                    AddTo(current, child);
                    return;
                }

                if (property.CanWrite)
                {
                    object value = Create(child);

                    if (value != null && property.PropertyType.IsInstanceOfType(value))
                    {
                        property.SetValue(target, value);
                    }

                    return;
                }
            }
        }

        /// <summary>
        /// Adds a made child to a list, or to a dictionary under its x:Key (else its x:Name).
        /// </summary>
        private void AddTo(object collection, XElement child)
        {
            object value = Create(child);

            if (value == null)
            {
                return;
            }

            IDictionary dictionary = collection as IDictionary;

            if (dictionary != null)
            {
                XAttribute key = child.Attribute(XName.Get("Key", XamlNamespace)) ?? child.Attribute(XName.Get("Name", XamlNamespace));

                if (key != null)
                {
                    dictionary[key.Value] = value;
                }

                return;
            }

            IList list = (IList)collection;
            Type itemType = collection.GetType().GetInterfaces()
                .Where(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(Collections.Generic.IList<>))
                .Select(i => i.GetGenericArguments()[0])
                .FirstOrDefault();

            if (itemType == null || itemType.IsInstanceOfType(value))
            {
                list.Add(value);
            }
        }

        #endregion

        #region Values

        private static void SetProperty(object target, PropertyInfo property, string text)
        {
            object value;

            if (TryConvert(text, property.PropertyType, out value))
            {
                property.SetValue(target, value);
            }
        }

        /// <summary>
        /// Text to the property's type: strings, numbers, enums, bool, Thickness "a,b,c,d",
        /// CornerRadius, GridLength (Auto, *, 2*, pixels), colours (#AARRGGBB, #RRGGBB, named) as Color
        /// or SolidColorBrush, FontFamily, FontWeight, FontStyle, Point, Duration, TimeSpan, Uri.
        /// </summary>
        private static bool TryConvert(string text, Type type, out object value)
        {
            value = null;
            Type underlying = Nullable.GetUnderlyingType(type) ?? type;
            CultureInfo invariant = CultureInfo.InvariantCulture;

            try
            {
                if (type == typeof(string) || type == typeof(object))
                {
                    value = text;
                }
                else if (underlying.IsEnum)
                {
                    value = Enum.Parse(underlying, text, true);
                }
                else if (underlying == typeof(double) && text == "Auto")
                {
                    value = double.NaN;
                }
                else if (underlying.IsPrimitive || underlying == typeof(decimal))
                {
                    value = Convert.ChangeType(text, underlying, invariant);
                }
                else if (underlying == typeof(Thickness))
                {
                    double[] n = Numbers(text);
                    value = n.Length == 4 ? new Thickness(n[0], n[1], n[2], n[3]) : n.Length == 2 ? new Thickness(n[0], n[1], n[0], n[1]) : new Thickness(n[0]);
                }
                else if (underlying == typeof(CornerRadius))
                {
                    double[] n = Numbers(text);
                    value = n.Length == 4 ? new CornerRadius { TopLeft = n[0], TopRight = n[1], BottomRight = n[2], BottomLeft = n[3] } : new CornerRadius(n[0]);
                }
                else if (underlying == typeof(Point))
                {
                    double[] n = Numbers(text);
                    value = new Point(n[0], n[1]);
                }
                else if (underlying == typeof(GridLength))
                {
                    value = ParseGridLength(text);
                }
                else if (underlying == typeof(Color))
                {
                    value = ParseColor(text);
                }
                else if (type.IsAssignableFrom(typeof(SolidColorBrush)))
                {
                    value = new SolidColorBrush(ParseColor(text));
                }
                else if (type == typeof(FontFamily))
                {
                    value = new FontFamily(text);
                }
                else if (underlying == typeof(FontWeight) || underlying == typeof(FontStyle))
                {
                    Type holder = underlying == typeof(FontWeight) ? typeof(FontWeights) : typeof(FontStyles);
                    value = holder.GetProperty(text, BindingFlags.Public | BindingFlags.Static | BindingFlags.IgnoreCase).GetValue(null);
                }
                else if (underlying == typeof(TimeSpan))
                {
                    value = TimeSpan.Parse(text, invariant);
                }
                else if (underlying == typeof(Duration))
                {
                    // Only a TimeSpan text is read. Silverlight also accepts Automatic and Forever
                    // for a Duration, which fail to parse here, so the property keeps its value.
                    value = new Duration(TimeSpan.Parse(text, invariant));
                }
                else if (type == typeof(Uri))
                {
                    value = new Uri(text, UriKind.RelativeOrAbsolute);
                }
                else
                {
                    return false;
                }

                return true;
            }
            catch (Exception e) when (e is FormatException || e is ArgumentException || e is OverflowException || e is InvalidCastException || e is NullReferenceException || e is IndexOutOfRangeException)
            {
                // Silverlight's parser raises XamlParseException for an attribute value it can't
                // convert. Here the exception is caught and false comes back, so SetProperty and
                // SetAttached leave the property untouched. Example: Width="abc" throws
                // FormatException in Convert.ChangeType, and Width stays as it was.
                return false;
            }
        }

        private static double[] Numbers(string text)
        {
            return text.Split(new[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(part => double.Parse(part, CultureInfo.InvariantCulture))
                .ToArray();
        }

        private static GridLength ParseGridLength(string text)
        {
            if (string.Equals(text, "Auto", StringComparison.OrdinalIgnoreCase))
            {
                return GridLength.Auto;
            }

            if (text.EndsWith("*", StringComparison.Ordinal))
            {
                string factor = text.TrimEnd('*');
                return new GridLength(factor.Length == 0 ? 1 : double.Parse(factor, CultureInfo.InvariantCulture), GridUnitType.Star);
            }

            return new GridLength(double.Parse(text, CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// #AARRGGBB, #RRGGBB or a name of Colors.
        /// </summary>
        private static Color ParseColor(string text)
        {
            if (text.StartsWith("#", StringComparison.Ordinal))
            {
                string hex = text.Substring(1);
                uint argb = uint.Parse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture);

                if (hex.Length == 6)
                {
                    argb |= 0xFF000000;
                }
                else if (hex.Length != 8)
                {
                    throw new FormatException("Colour " + text);
                }

                return Color.FromArgb((byte)(argb >> 24), (byte)(argb >> 16), (byte)(argb >> 8), (byte)argb);
            }

            return (Color)typeof(Colors).GetProperty(text, BindingFlags.Public | BindingFlags.Static | BindingFlags.IgnoreCase).GetValue(null);
        }

        #endregion
    }
}
