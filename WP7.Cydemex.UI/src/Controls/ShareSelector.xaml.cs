/*
 * Shows a share picker over a translucent backdrop and sends the user on to Facebook, Flickr or
 * Twitter. Each button checks the app's trial flag. In trial it only shows a notice; otherwise it
 * records the target and asks the main page to navigate. On load, the picker returns to the main
 * page when no bitmap is held, and otherwise may follow a target chosen at construction.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using WP7.Cydemex.UI.Assets;
using WP7.Cydemex.Utils;

namespace WP7.Cydemex.UI.Controls
{
	public partial class ShareSelector : UserControl
	{
		/// <summary>
		/// Set once by the constructor and read only in UserControl_Loaded.
		/// </summary>
		private ActionAfterSave ActionAfterSave { get; set; }

		#region Constructor

		public ShareSelector( ActionAfterSave action )
		{
			InitializeComponent();
			this.ActionAfterSave = action;

			// Color is a struct, so alpha is set on a local copy before it is written back into
			// the brush. An alpha of 178 of 255 leaves the device background about 70% opaque. The
			// cast assumes the XAML gives StackPanel a SolidColorBrush.
			var color = DeviceInformation.BackgroundColor;
			color.A = 178;
			(((SolidColorBrush)StackPanel.Background).Color) = color;
		}

		#endregion

		#region Event Handlers

		private void ShareOnFacebookButton_Click( object sender, RoutedEventArgs e )
		{
			// A trial user gets only the notice; otherwise the target name is added to the history
			// steps before navigating.
			if ( CydemexApplication.Instance.IsTrial )
			{
				CydemexApplication.Instance.DisplayFeatureNotAvailableInTrialMessage();
			}

			if ( !CydemexApplication.Instance.IsTrial )
			{
				CydemexApplication.Instance.UserHistorySteps.Add("Facebook");
				CydemexApplication.Instance.MainPage.NavigateToFacebookLogin();
			}
		}

		private void ShareOnFlickrButton_Click( object sender, RoutedEventArgs e )
		{
			if (CydemexApplication.Instance.IsTrial)
			{
				CydemexApplication.Instance.DisplayFeatureNotAvailableInTrialMessage();
			}

			if (!CydemexApplication.Instance.IsTrial)
			{
				CydemexApplication.Instance.UserHistorySteps.Add("Flickr");
				CydemexApplication.Instance.MainPage.NavigateToFlickrLogin();
			}
		}

		private void ShareOnTwitterButton_Click( object sender, RoutedEventArgs e )
		{
			if ( CydemexApplication.Instance.IsTrial )
			{
				CydemexApplication.Instance.DisplayFeatureNotAvailableInTrialMessage();
			}

			if( !CydemexApplication.Instance.IsTrial )
			{
				CydemexApplication.Instance.UserHistorySteps.Add("Twitter");
				CydemexApplication.Instance.MainPage.NavigateToShareOnTwitter();
			}
		}

		private void NullPanel_MouseLeftButtonDown( object sender, MouseButtonEventArgs e )
		{
			// Exit without doing anything.
			CydemexApplication.Instance.MainPage.NavigateToMain();
		}

		private void UserControl_Loaded( object sender, RoutedEventArgs e )
		{
			// Without a bitmap there is nothing to share, so the picker closes and skips the
			// automatic share below.
			if(CydemexApplication.Instance.Bitmap == null)
			{
				CydemexApplication.Instance.MainPage.NavigateToMain();
				return;
			}

            // If a share target was already chosen before saving, the picker skips itself and
            // follows that target's button, with its trial check; OpenSharePage and other values
            // leave the buttons showing.
            if ( ActionAfterSave == ActionAfterSave.ShareOnFacebook )
			{
				ShareOnFacebookButton_Click(this, e);
			}
            else if (ActionAfterSave == ActionAfterSave.ShareOnFlickr)
			{
				ShareOnFlickrButton_Click(this, e);
			}
            else if (ActionAfterSave == ActionAfterSave.ShareOnTwitter)
			{
				ShareOnTwitterButton_Click(this, e);
			}
		}

		#endregion
	}
}
