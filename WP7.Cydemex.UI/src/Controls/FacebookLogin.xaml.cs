using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using WP7.Cydemex.Sharing;

namespace WP7.Cydemex.UI.Controls
{
	/// <summary>
	/// Encapsulation of browser handling for Facebook Graph API OAuth flow. It uses a WebBrowser
	/// control and listens to the various events raised when the web browser changes document to
	/// know if we are changing navigation context.
	/// Based on http://graph.facebook.com/auth/authorize.
	/// </summary>
	public partial class FacebookLogin : UserControl
	{
		#region Event

		public event EventHandler<FacebookConnectedEventArgs> Connected;
		
		#endregion

		#region Constructor

		public FacebookLogin()
		{
			InitializeComponent();
			FacebookApi.AppId = "YOUR_FACEBOOK_APP_ID";
		}

		#endregion

		#region Event Handlers

		/// <summary>
		/// Every finished page load is checked to see whether the login flow has finished, was
		/// refused, or is still waiting for the user.
		/// </summary>
		private void WebBrowser_LoadCompleted( object sender, NavigationEventArgs e )
		{
			WebBrowser.Opacity = 1;
			ProgressBar.IsEnabled = false;
			ProgressBar.Visibility = Visibility.Collapsed;

			string uri = e.Uri.OriginalString.ToLower();

			// Verify if user has been logged in into Facebook. If it was, the browser
			// will be redirect to a URL with the access_token parameter.

			var fragment = e.Uri.Fragment;

			// The token is read from the URI fragment; the start skips the name and the '=' after
			// it, so "#access_token=abc&expires_in=0" gives "abc".
			int accessTokenIndex = fragment.IndexOf( "access_token" );

			if( accessTokenIndex >= 0 )
			{
				int top = accessTokenIndex + "access_token".Length + 1;
				int bottom = fragment.IndexOf( '&', top );

				string accessToken;

				// If there is no '&', the token is the last parameter and runs to the end of the
				// fragment.
				if( bottom < 0 )
				{
					accessToken = fragment.Substring( top );
				}
				else
				{
					accessToken = fragment.Substring( top, bottom - top );
				}

				ProgressText.Text = string.Empty;

                OnFacebookConnected(accessToken);
			}
			else if( uri.IndexOf( "error_reason" ) >= 0 )
			{
				// When the user declines, the app returns to the main screen; any other error
				// leaves the page open with a hint to log in.
				if( uri.IndexOf( "error=access_denied" ) >= 0 )
				{
                    CydemexApplication.Instance.MainPage.NavigateToMain();
				}
				else
				{
					ProgressText.Text = Assets.Strings.FacebookLoginLoginMsg;
				}
			}
			else if( uri.StartsWith( "http://www.facebook.com/connect" ) || uri.StartsWith( "https://www.facebook.com/connect" ) )
			{
				ProgressText.Text = Assets.Strings.FacebookLoginAllowMsg;
			}
			else
			{
				ProgressText.Text = string.Empty;
			}
		}

		private void UserControl_Loaded( object sender, RoutedEventArgs e )
		{
		}

		private void OnFacebookConnected( string accessToken )
		{
			// If nobody has subscribed to Connected, the token is dropped without notice.
			if (Connected != null)
			{
				Connected(this, new FacebookConnectedEventArgs(accessToken));
			}
		}

		/// <summary>
		/// Dims the browser and shows progress until LoadCompleted restores the page.
		/// </summary>
		private void WebBrowser_Navigating( object sender, Microsoft.Phone.Controls.NavigatingEventArgs e )
		{
			WebBrowser.Opacity = 0.5;
			ProgressBar.IsEnabled = true;
			ProgressBar.Visibility = Visibility.Visible;
		}

		/// <summary>
		/// The login page is requested only once the browser control is loaded.
		/// </summary>
		private void WebBrowser_Loaded( object sender, RoutedEventArgs e )
		{
			ProgressText.Text = Assets.Strings.FacebookLoginConnectingMsg;
			WebBrowser.Navigate( FacebookApi.LoginUri );
		}
		
		#endregion
	}
}
