/*
 * Lets the user upload the current application bitmap to Flickr with a title, description, tags
 * and three visibility flags. The form fields are read from Settings when the control loads and
 * written back on each edit, so their values carry over to the next time the control is shown. On
 * upload the bitmap is bounded to 800 pixels per side, optionally watermarked, saved as JPEG with
 * the EXIF data and passed to FlickrApi. The result callback restores the button and progress bar
 * and reports success or failure. The auth token given to the constructor is pushed into the
 * shared FlickrApi instance that later uploads use.
 */
#region Using directives

using System;
using System.Device.Location;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using WP7.Cydemex.Adorners;
using WP7.Cydemex.Imaging;
using WP7.Cydemex.Imaging.Effects;
using WP7.Cydemex.PropertyModel;
using WP7.Cydemex.Sharing;
using WP7.Cydemex.UI.Assets;
using WP7.Cydemex.Utils;
using System.ComponentModel;

#endregion

namespace WP7.Cydemex.UI.Controls
{
	public partial class ShareOnFlickr : UserControl
	{
		/// <summary>
		/// The token is stored on the FlickrApi singleton as well as on this control, so it applies
		/// to every later call made through FlickrApi.Instance.
		/// </summary>
		public ShareOnFlickr(string authToken)
		{
			InitializeComponent();

			AuthToken = authToken;
			FlickrApi.Instance.AuthToken = AuthToken;
		}

		#region Event handlers

		/// <summary>
		/// Disables the button and shows the progress bar, then queues the watermark, save and
		/// upload on the dispatcher. The button stays disabled until the upload callback or the
		/// catch block re-enables it, and while it is disabled the Enter shortcuts in the key
		/// handlers do nothing.
		/// </summary>
		private void UploadButton_Click(object sender, RoutedEventArgs e)
		{
			WriteableBitmap resizedBitmap = null;

			try
			{
				CydemexApplication.Instance.UserHistorySteps.Add("Upload");

				UploadButton.IsEnabled = false;
				ProgressBar.IsEnabled = true;
				ProgressBar.Visibility = Visibility.Visible;

				// Each side is capped at 800 on its own: a 1600 by 1200 image is given bounds of
				// 800 by 800, while a 640 by 480 image keeps its own size as bounds.
				int width = CydemexApplication.Instance.Bitmap.PixelWidth;
				int height = CydemexApplication.Instance.Bitmap.PixelHeight;

				resizedBitmap = CydemexApplication.Instance.Bitmap.AdjustBitmapSize(
						Math.Min(width, 800),
						Math.Min(height, 800),
						true);

				width = resizedBitmap.PixelWidth;
				height = resizedBitmap.PixelHeight;

				// The saving and uploading are queued on the dispatcher, so this method returns
				// before resizedBitmap is used. The finally block below therefore collects it before
				// that queued work runs.
				Dispatcher.BeginInvoke(() =>
				{
					// The watermark is rendered on resizedBitmap just before saving, so what is
					// saved and uploaded includes it; CydemexApplication.Instance.Bitmap is not
					// passed to Render here.
					if (AppSettings.Current.Watermark.EnableOnShare)
					{
						CydemexApplication.Instance.UserHistorySteps.Add("AddWatermark");
						AppSettings.Current.Watermark.Render(resizedBitmap);
						AnalyticsHelper.Instance.Track("Image", "AddWatermark");
					}

					// SaveBitmap hands the encoded stream and its file name to the callback, which
					// starts the upload. Title, description, tags and the flags are read from
					// Settings at that moment through the private properties.
					Utils.SaveBitmap(
					resizedBitmap,
					CydemexApplication.Instance.ExifData,
					AppSettings.Current.JpegQuality,
					(stream, fileName) =>
					{
						FlickrApi.Instance.UploadPictureAsync(
							stream,
							fileName,
							Title,
							Description,
							Tags,
							IsPublic,
							IsFamily,
							IsFriend,
							FlickrNet.ContentType.Photo,
							FlickrNet.SafetyLevel.None,
							FlickrNet.HiddenFromSearch.None,
							result =>
							{
								// The upload result is passed back through the dispatcher so that
								// the button, progress bar and message boxes are updated on the UI
								// thread, whatever thread raises the callback.
								Dispatcher.BeginInvoke(() =>
								{
									UploadButton.IsEnabled = true;
									ProgressBar.IsEnabled = false;
									ProgressBar.Visibility = Visibility.Collapsed;

									if (!result.HasError)
									{
										CydemexApplication.Instance.UserHistorySteps.Add("Succeeded");
										MessageBox.Show(Strings.ShareOnFlickrUploadSucceeded, Strings.AppTitle, MessageBoxButton.OK);
										CydemexApplication.Instance.MainPage.NavigateToMain();

										AnalyticsHelper.Instance.Track("Share", "Flickr");

										// The save action is asked for only once; after the user
										// answers, NotDefined is replaced and this prompt no
										// longer appears.
										if (AppSettings.Current.ActionAfterSave == ActionAfterSave.NotDefined)
										{
											var answer = MessageBox.Show(Strings.ShareOnFlickrAfterSaveMsg, Strings.AppTitle, MessageBoxButton.OKCancel);
											// OK stores ShareOnFlickr as the action after save;
											// any other answer stores None.
											if (answer == MessageBoxResult.Yes || answer == MessageBoxResult.OK)
												AppSettings.Current.ActionAfterSave = ActionAfterSave.ShareOnFlickr;
											else
												AppSettings.Current.ActionAfterSave = ActionAfterSave.None;
										}
									}
									else
									{
										// On failure the control stays open with its values
										// intact, so the user can start the upload again.
										CydemexApplication.Instance.UserHistorySteps.Add("Failed");
										MessageBox.Show(Strings.ShareOnFlickrUploadFailed, Strings.AppTitle, MessageBoxButton.OK);
									}
								});
							});
					});
					});
			}
			catch (Exception)
			{
				// Puts the button and progress bar back into the idle state if history logging,
				// resizing or queuing throws.
				UploadButton.IsEnabled = true;
				ProgressBar.IsEnabled = false;
				ProgressBar.Visibility = Visibility.Collapsed;
			}
			finally
			{
				GCHelper.Collect(resizedBitmap);
			}
		}

		private void UserControl_Unloaded(object sender, RoutedEventArgs e)
		{
		}

		/// <summary>
		/// Fills the fields from the stored settings. Setting each text box also raises its
		/// TextChanged handler, which writes the same value back.
		/// </summary>
		private void UserControl_Loaded(object sender, RoutedEventArgs e)
		{
			TitleText.Text = Title;
			DescriptionText.Text = Description;
			TagsText.Text = Tags;
			CheckIsPublic.IsChecked = IsPublic;
			CheckIsFamily.IsChecked = IsFamily;
			CheckIsFriend.IsChecked = IsFriend;
		}

		/// <summary>
		/// Enter moves focus from title to description, then to tags, then to the upload button.
		/// Setting Handled stops the key from going further. The shortcut is ignored while an
		/// upload is running.
		/// </summary>
		private void TitleText_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Enter && UploadButton.IsEnabled)
			{
				DescriptionText.Focus();
				e.Handled = true;
			}
		}

		/// <summary>
		/// Each edit is saved to Settings at once, so no separate save step is needed before
		/// uploading.
		/// </summary>
		private void TitleText_TextChanged(object sender, TextChangedEventArgs e)
		{
			Title = TitleText.Text;
		}

		private void DescriptionText_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Enter && UploadButton.IsEnabled)
			{
				TagsText.Focus();
				e.Handled = true;
			}
		}

		private void DescriptionText_TextChanged(object sender, TextChangedEventArgs e)
		{
			Description = DescriptionText.Text;
		}

		private void TagsText_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Enter && UploadButton.IsEnabled)
			{
				UploadButton.Focus();
				e.Handled = true;
			}
		}

		private void TagsText_TextChanged(object sender, TextChangedEventArgs e)
		{
			Tags = TagsText.Text;
		}

		/// <summary>
		/// The check box handlers mirror each flag into Settings. All three flags default to true
		/// when nothing is stored yet.
		/// </summary>
		private void CheckIsPublic_Checked(object sender, RoutedEventArgs e)
		{
			IsPublic = true;
		}

		private void CheckIsPublic_Unchecked(object sender, RoutedEventArgs e)
		{
			IsPublic = false;
		}

		private void CheckIsFamily_Checked(object sender, RoutedEventArgs e)
		{
			IsFamily = true;
		}

		private void CheckIsFamily_Unchecked(object sender, RoutedEventArgs e)
		{
			IsFamily = false;
		}

		private void CheckIsFriend_Checked(object sender, RoutedEventArgs e)
		{
			IsFriend = true;
		}

		private void CheckIsFriend_Unchecked(object sender, RoutedEventArgs e)
		{
			IsFriend = false;
		}

		#endregion

		#region Private properties

		private string AuthToken
		{
			get;
			set;
		}

		/// <summary>
		/// Backed by Settings under a fixed key and defaults to an empty string. Description and
		/// Tags below follow the same pattern.
		/// </summary>
		private string Title
		{
			get
			{
				return Settings.Current.GetValue<string>("ShareOnFlickrTitleKey", string.Empty);
			}
			set
			{
				Settings.Current.SetValue("ShareOnFlickrTitleKey", value);
			}
		}

		private string Description
		{
			get
			{
				return Settings.Current.GetValue<string>("ShareOnFlickrDescriptionKey", string.Empty);
			}
			set
			{
				Settings.Current.SetValue("ShareOnFlickrDescriptionKey", value);
			}
		}

		private string Tags
		{
			get
			{
				return Settings.Current.GetValue<string>("ShareOnFlickrTagsKey", string.Empty);
			}
			set
			{
				Settings.Current.SetValue("ShareOnFlickrTagsKey", value);
			}
		}

		private bool IsPublic
		{
			get
			{
				return Settings.Current.GetValue<bool>("ShareOnFlickrIsPublicKey", true);
			}
			set
			{
				Settings.Current.SetValue("ShareOnFlickrIsPublicKey", value);
			}
		}

		private bool IsFamily
		{
			get
			{
				return Settings.Current.GetValue<bool>("ShareOnFlickrIsFamilyKey", true);
			}
			set
			{
				Settings.Current.SetValue("ShareOnFlickrIsFamilyKey", value);
			}
		}

		private bool IsFriend
		{
			get
			{
				return Settings.Current.GetValue<bool>("ShareOnFlickrIsFriendKey", true);
			}
			set
			{
				Settings.Current.SetValue("ShareOnFlickrIsFriendKey", value);
			}
		}

		#endregion
	}
}
