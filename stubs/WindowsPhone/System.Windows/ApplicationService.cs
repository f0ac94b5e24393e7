// Stand-in of Silverlight for Windows Phone: application services listed among the lifetime objects are started by the phone.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace System.Windows
{
    public interface IApplicationService
    {
        void StartService(ApplicationServiceContext context);

        void StopService();
    }

    public class ApplicationServiceContext
    {
    }

    public partial class Application
    {
        private readonly List<object> _lifetimeObjects = new List<object>();

        public IList ApplicationLifetimeObjects
        {
            get { return _lifetimeObjects; }
        }

        /// <summary>
        /// What the phone does once the application object is made: starts each application
        /// service among the lifetime objects.
        /// </summary>
        public void StartServices()
        {
            foreach (IApplicationService service in _lifetimeObjects.OfType<IApplicationService>())
            {
                service.StartService(new ApplicationServiceContext());
            }
        }
    }
}

namespace System.Windows.Data
{
    using System.Globalization;

    public interface IValueConverter
    {
        object Convert(object value, Type targetType, object parameter, CultureInfo culture);

        object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture);
    }
}
