// Stand-in of the phone's root frame: navigating to "/Name.xaml" creates the page class of that name and shows it.
using System.Linq;
using System.Windows.Controls;
using System.Windows.Navigation;

namespace Microsoft.Phone.Controls
{
    public partial class PhoneApplicationFrame : ContentControl
    {
        /// <summary>
        /// The phone's screen, portrait.
        /// </summary>
        public PhoneApplicationFrame()
        {
            // Navigated is raised here before Navigate returns. The phone's frame navigates
            // asynchronously and raises Navigated only after the call.
            Width = 480;
            Height = 800;
        }

        public event NavigatedEventHandler Navigated;

        public event NavigationFailedEventHandler NavigationFailed;

        public Uri Source { get; private set; }

        public bool Navigate(Uri source)
        {
            try
            {
                string name = System.IO.Path.GetFileNameWithoutExtension(source.OriginalString.Split('?')[0]);
                Type pageType = AppDomain.CurrentDomain.GetAssemblies()
                    .Where(a => !a.IsDynamic)
                    .SelectMany(a => a.GetExportedTypes())
                    .First(t => t.Name == name && typeof(PhoneApplicationPage).IsAssignableFrom(t));
                object page = Activator.CreateInstance(pageType);

                Source = source;
                Content = page;

                if (Navigated != null)
                {
                    Navigated(this, new NavigationEventArgs(page, source));
                }

                return true;
            }
            catch (Exception ex)
            {
                NavigationFailedEventArgs e = new NavigationFailedEventArgs(source, ex);

                if (NavigationFailed != null)
                {
                    NavigationFailed(this, e);
                }

                if (!e.Handled)
                {
                    throw;
                }

                return false;
            }
        }
    }
}
