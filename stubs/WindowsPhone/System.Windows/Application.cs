// Stand-in of Silverlight for Windows Phone: the application object, its root visual, and the XAML loading of components.
using System.Collections.Generic;
using System.Linq;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Threading;

namespace System.Windows
{
    public class ApplicationUnhandledExceptionEventArgs : EventArgs
    {
        public ApplicationUnhandledExceptionEventArgs(Exception exception, bool handled)
        {
            ExceptionObject = exception;
            Handled = handled;
        }

        public Exception ExceptionObject { get; set; }

        public bool Handled { get; set; }
    }

    /// <summary>
    /// The running application's deployment; its Dispatcher is the UI thread's.
    /// </summary>
    public sealed class Deployment : DependencyObject
    {
        private static readonly Deployment CurrentDeployment = new Deployment();

        public static Deployment Current
        {
            get { return CurrentDeployment; }
        }
    }

    public partial class Application
    {
        private UIElement _rootVisual;

        /// <summary>
        /// The creating thread becomes the UI thread.
        /// </summary>
        public Application()
        {
            Dispatcher.Reset();
            Resources = new ResourceDictionary();
            Current = this;
        }

        public static Application Current { get; private set; }

        public ResourceDictionary Resources { get; set; }

        /// <summary>
        /// What the phone shows: the elements under it get Loaded when it is set, the old tree's
        /// Unloaded.
        /// </summary>
        public UIElement RootVisual
        {
            get { return _rootVisual; }
            set
            {
                UIElement old = _rootVisual;
                _rootVisual = value;

                if (old != null)
                {
                    FrameworkElement.RaiseOnTree(old, false);
                }

                if (value != null)
                {
                    FrameworkElement.RaiseOnTree(value, true);
                }
            }
        }

        public event EventHandler<ApplicationUnhandledExceptionEventArgs> UnhandledException;

        /// <summary>
        /// The host hands an exception that escaped the app here; returns whether a handler took it.
        /// </summary>
        public bool RaiseUnhandledException(Exception exception)
        {
            ApplicationUnhandledExceptionEventArgs args = new ApplicationUnhandledExceptionEventArgs(exception, false);

            if (UnhandledException != null)
            {
                UnhandledException(this, args);
            }

            return args.Handled;
        }

        /// <summary>
        /// Builds the component from the XAML the pack URI ("/Assembly;component/path.xaml") names.
        /// </summary>
        public static void LoadComponent(object component, Uri resourceLocator)
        {
            XamlLoader.Load(component, resourceLocator);
        }
    }
}

namespace System.Windows
{
    public partial class FrameworkElement
    {
        /// <summary>
        /// An element joining a shown tree is loaded with all it holds; one leaving it is unloaded.
        /// </summary>
        static partial void OnAttached(FrameworkElement owner, FrameworkElement child)
        {
            if (IsShown(owner))
            {
                RaiseOnTree(child, true);
            }
        }

        static partial void OnDetached(FrameworkElement owner, FrameworkElement child)
        {
            if (IsShown(owner))
            {
                RaiseOnTree(child, false);
            }
        }

        /// <summary>
        /// Shown: the chain of parents reaches the application's root visual.
        /// </summary>
        private static bool IsShown(FrameworkElement element)
        {
            UIElement root = Application.Current != null ? Application.Current.RootVisual : null;
            DependencyObject current = element;

            while (root != null && current != null)
            {
                if (current == root)
                {
                    return true;
                }

                current = VisualTreeHelper.GetParent(current);
            }

            return false;
        }

        internal static void RaiseOnTree(DependencyObject element, bool loaded)
        {
            FrameworkElement framework = element as FrameworkElement;

            if (framework != null)
            {
                if (loaded)
                {
                    framework.RaiseLoaded();
                }
                else
                {
                    framework.RaiseUnloaded();
                }
            }

            foreach (DependencyObject child in LogicalChildren.Of(element).ToList())
            {
                RaiseOnTree(child, loaded);
            }
        }
    }
}
