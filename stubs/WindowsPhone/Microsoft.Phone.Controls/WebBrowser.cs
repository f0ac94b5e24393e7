// Stand-in of the phone's browser control: Navigate fetches the page over HTTP (following redirects) and reports where it ended.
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
        private static readonly HttpClient Client = new HttpClient();

        public bool IsScriptEnabled { get; set; }

        public Uri Source { get; private set; }

        /// <summary>
        /// The text of the page last loaded.
        /// </summary>
        public string Html { get; private set; }

        public event EventHandler<NavigatingEventArgs> Navigating;

        public event LoadCompletedEventHandler LoadCompleted;

        public event NavigationFailedEventHandler NavigationFailed;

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

            Task.Run(async () =>
            {
                try
                {
                    using (HttpResponseMessage response = await Client.GetAsync(uri))
                    {
                        string html = await response.Content.ReadAsStringAsync();
                        Uri final = response.RequestMessage.RequestUri;
                        Dispatcher.BeginInvoke(() =>
                        {
                            Source = final;
                            Html = html;

                            if (LoadCompleted != null)
                            {
                                LoadCompleted(this, new NavigationEventArgs(null, final));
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
    }
}
