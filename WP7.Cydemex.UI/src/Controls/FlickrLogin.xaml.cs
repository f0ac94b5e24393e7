/*
 * Hosts an embedded web browser that takes the user through Flickr's mobile authorization and
 * raises Connected with the resulting auth token. When the browser loads, a stored token is
 * checked first. If there is no token, or the check fails, a frob is requested, the browser is
 * sent to the authorization URL built from it, and when the browser lands on the bare auth page
 * the frob is exchanged for a token. The token is saved in Settings so later loads can skip the
 * login. API callbacks update the UI and raise Connected only through Dispatcher.BeginInvoke.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using WP7.Cydemex.Sharing;
using WP7.Cydemex.Utils;
using WP7.Cydemex.UI.Assets;

namespace WP7.Cydemex.UI.Controls
{
    public partial class FlickrLogin : UserControl
    {
        public FlickrLogin()
        {
            InitializeComponent();
            FlickrApi.Instance.ApiKey = "YOUR_FLICKR_API_KEY";
            FlickrApi.Instance.ApiSecret = "YOUR_FLICKR_API_SECRET";
        }

        /// <summary>
        /// Raised on the dispatcher with the token, either when a stored token passes the check or
        /// when a new one has been obtained.
        /// </summary>
        public event EventHandler<FlickrConnectedEventArgs> Connected;

        /// <summary>
        /// Set by the frob callback in StartToConnect and read by VerifyAuthentication, so the
        /// token exchange depends on that callback having already succeeded.
        /// </summary>
        private string Frob { get; set; }

        /// <summary>
        /// Stored in Settings so it outlives the control, and an empty string means no token;
        /// WebBrowser_Loaded tests for exactly that value.
        /// </summary>
        private string AuthToken
        {
            get { return Settings.Current.GetValue("FlickrLoginAuthTokenKey", string.Empty); }
            set { Settings.Current.SetValue("FlickrLoginAuthTokenKey", value); }
        }

        /// <summary>
        /// Undoes the dimming applied in WebBrowser_Navigating, then chooses an action by URL. The
        /// login and allow pages only change the prompt, the bare auth page starts the token
        /// exchange, and the mobile site root returns to the main page.
        /// </summary>
        private void WebBrowser_LoadCompleted(object sender, NavigationEventArgs e)
        {
            WebBrowser.Opacity = 1;
            ProgressBar.IsEnabled = false;
            ProgressBar.Visibility = Visibility.Collapsed;

            var absoluteUri = e.Uri.AbsoluteUri;
            if(absoluteUri.Contains("mlogin.yahoo.com/w/login?"))
            {
                ProgressText.Text = Strings.FlickrLoginLoginMsg;
            }
            else if (absoluteUri.Contains("flickr.com/services/auth/?api_key="))
            {
                ProgressText.Text = Strings.FlickrLoginAllowMsg;
            }
            else if (absoluteUri.Equals("http://m.flickr.com/services/auth/"))
            {
                VerifyAuthentication();
            }
            else if(absoluteUri.Equals("http://m.flickr.com/"))
            {
                CydemexApplication.Instance.MainPage.NavigateToMain();
            }
            else
            {
                ProgressText.Text = string.Empty;
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Hands the token to subscribers, and does nothing when no one has subscribed.
        /// </summary>
        private void OnFlickrConnected(string authToken)
        {
            if (Connected != null)
            {
                Connected(this, new FlickrConnectedEventArgs(authToken));
            }
        }

        /// <summary>
        /// Dims the browser and shows progress for each navigation until WebBrowser_LoadCompleted
        /// restores them.
        /// </summary>
        private void WebBrowser_Navigating(object sender, NavigatingEventArgs e)
        {
            WebBrowser.Opacity = 0.5;
            ProgressBar.IsEnabled = true;
            ProgressBar.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Requests a frob and sends the browser to the write-level mobile authorization URL built
        /// from it; on error it only shows the failure text.
        /// </summary>
        private void StartToConnect()
        {
            Dispatcher.BeginInvoke(() => { ProgressText.Text = Strings.FlickrLoginConnectingMsg; });

            FlickrApi.Instance.AuthGetFrobAsync(flickrResult =>
            {
                if (!flickrResult.HasError)
                {
                    Frob = flickrResult.Result;
                    var uri = FlickrApi.Instance.AuthCalcUrlMobile(Frob, FlickrNet.AuthLevel.Write);
                    Dispatcher.BeginInvoke(() => { WebBrowser.Navigate(new Uri(uri, UriKind.Absolute)); });
                }
                else
                {
                    Dispatcher.BeginInvoke(() => { ProgressText.Text = Strings.FlickrLoginFailedMsg; });
                }
            });
        }

        /// <summary>
        /// Exchanges the frob for a token once the user has allowed access in the browser.
        /// </summary>
        private void VerifyAuthentication()
        {
            FlickrApi.Instance.AuthGetTokenAsync(Frob, ((result) =>
            {
                if (!result.HasError)
                {
                    // The token is saved before Connected fires, so a handler or a later load can
                    // read it.
                    AuthToken = result.Result.Token;
                    Dispatcher.BeginInvoke(() => OnFlickrConnected(AuthToken));
                }
                else
                {
                    Dispatcher.BeginInvoke(() => { ProgressText.Text = Strings.FlickrLoginFailedMsg; });
                }
            }));
        }

        /// <summary>
        /// Entry point of the flow: it reuses a stored token when there is one and otherwise starts
        /// a new login.
        /// </summary>
        private void WebBrowser_Loaded(object sender, RoutedEventArgs e)
        {
            if (!AuthToken.Equals(string.Empty))
            {
                FlickrApi.Instance.AuthCheckTokenAsync(AuthToken, (result =>
                {
                    if (!result.HasError)
                    {
                        // The token returned by the check replaces the stored one.
                        AuthToken = result.Result.Token;
                        Dispatcher.BeginInvoke(() => OnFlickrConnected(AuthToken));
                    }
                    else
                    {
                        // Clears the rejected token so it is not checked again on the next load,
                        // then runs the full login.
                        AuthToken = string.Empty;
                        StartToConnect();
                    }
                }));
            }
            else
            {
                StartToConnect();
            }
        }
    }
}
