// Stand-in of the phone's browser control: Navigate fetches the page over HTTP, follows redirects and reports each address.
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Navigation;

namespace Microsoft.Phone.Controls
{
    public class NavigatingEventArgs : EventArgs
    {
        public NavigatingEventArgs(Uri uri)
        {
            Uri = uri;
        }

        public Uri Uri { get; private set; }

        public bool Cancel { get; set; }
    }

    public partial class WebBrowser : FrameworkElement
    {
        private static readonly HttpClient Client = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false });

        public bool IsScriptEnabled { get; set; }

        public Uri Source { get; private set; }

        public event EventHandler<NavigatingEventArgs> Navigating;

        public event LoadCompletedEventHandler LoadCompleted;

        public event NavigationFailedEventHandler NavigationFailed;

        /// <summary>
        /// Raises Navigating for the address and for each one a redirect sends it on to, and
        /// LoadCompleted where it ends. Only this machine is reached: a page elsewhere (the real
        /// services' addresses a sign-in ends at) is reported as loaded, empty, without fetching it.
        /// </summary>
        public void Navigate(Uri uri)
        {
            NavigatingEventArgs navigating = new NavigatingEventArgs(uri);

            if (Navigating != null)
            {
                Navigating(this, navigating);
            }

            if (navigating.Cancel)
            {
                return;
            }

            if (!uri.IsLoopback)
            {
                Complete(uri);
                return;
            }

            Task.Run(async () =>
            {
                try
                {
                    using (HttpResponseMessage response = await Client.GetAsync(uri))
                    {
                        Uri next = response.Headers.Location;
                        Dispatcher.BeginInvoke(() =>
                        {
                            if (next != null)
                            {
                                Navigate(new Uri(uri, next));
                            }
                            else
                            {
                                Complete(uri);
                            }
                        });
                    }
                }
                catch (Exception ex)
                {
                    Dispatcher.BeginInvoke(() =>
                    {
                        if (NavigationFailed != null)
                        {
                            NavigationFailed(this, new NavigationFailedEventArgs(uri, ex));
                        }
                    });
                }
            });
        }

        private void Complete(Uri uri)
        {
            Source = uri;

            if (LoadCompleted != null)
            {
                LoadCompleted(this, new NavigationEventArgs(null, uri));
            }
        }
    }
}
