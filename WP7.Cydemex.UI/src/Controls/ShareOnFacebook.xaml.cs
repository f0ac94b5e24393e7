/*
 * Uploads the current photo to Facebook with a caption, using an access token given to the
 * constructor. A click shrinks the bitmap and queues a dispatcher action, which applies the
 * optional watermark, encodes the image with the Exif data and starts the upload.
 * OnUploadCompleted then restores the controls on the UI thread and reports the outcome. The
 * caption is kept in settings, so the text box is restored on load and saved on every change.
 */
using System;
using System.Device.Location;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Tasks;
using WP7.Cydemex.ExifLibrary;
using WP7.Cydemex.Imaging;
using WP7.Cydemex.Imaging.Effects;
using WP7.Cydemex.Sharing;
using WP7.Cydemex.UI.Assets;
using WP7.Cydemex.Utils;

namespace WP7.Cydemex.UI.Controls
{
    public partial class ShareOnFacebook : UserControl
    {
        #region Properties

        string AccessToken { get; set; }
        /// <summary>
        /// Persisted under a fixed settings key; reading it returns an empty string when nothing is
        /// stored.
        /// </summary>
        string Caption { get { return Settings.Current.GetValue("ShareOnFacebookCaptionKey", string.Empty); } set { Settings.Current.SetValue("ShareOnFacebookCaptionKey", value); } }

        #endregion

        #region Constructors

        public ShareOnFacebook(string accessToken) 
        {
            InitializeComponent();
            AccessToken = accessToken;
        }

        #endregion

        #region Events

        /// <summary>
        /// Disables the button and shows progress until OnUploadCompleted or the catch below turns
        /// them back.
        /// </summary>
        private void UploadButton_Click(object sender, RoutedEventArgs e)
        {
            WriteableBitmap actualBitmap = null;
            try
            {
                CydemexApplication.Instance.UserHistorySteps.Add("Upload");
                UploadButton.IsEnabled = false;
                ProgressBar.IsEnabled = true;
                ProgressBar.Visibility = Visibility.Visible;

                // Resize to avoid problems with memory
                int originalWidth = CydemexApplication.Instance.Bitmap.PixelWidth;
                int originalHeight = CydemexApplication.Instance.Bitmap.PixelHeight;
                // Each side is capped at 800 pixels before encoding. A 3264 x 2448 photo is
                // requested at 800 x 800, while a 640 x 480 photo keeps its size.
                actualBitmap = BitmapOps.AdjustBitmapSize(CydemexApplication.Instance.Bitmap, Math.Min(originalWidth, 800), Math.Min(originalHeight, 800), true);

                // Capture thread values
                var message = this.Caption;

                // Watermarking, encoding and uploading run later on the dispatcher, outside this
                // try, so only failures raised while preparing reach the catch.
                Dispatcher.BeginInvoke(() =>
                {
                    // When the share setting asks for it, the watermark is drawn onto the resized
                    // bitmap before it is encoded.
                    if (AppSettings.Current.Watermark.EnableOnShare)
                    {
                        CydemexApplication.Instance.UserHistorySteps.Add("AddWatermark");
                        AppSettings.Current.Watermark.Render(actualBitmap);
                        AnalyticsHelper.Instance.Track("Image", "AddWatermark");
                    }

                    // The save callback receives the encoded stream, and its bytes are sent as
                    // JPEG with the caption read before dispatch.
                    Utils.SaveBitmap(actualBitmap, CydemexApplication.Instance.ExifData, AppSettings.Current.JpegQuality, (stream, fileName) =>
                    {
                        FacebookApi.UploadPhoto(this.AccessToken, MimeType.Jpeg, stream.ToArray(), message, this.OnUploadCompleted);
                    });
                });
            }
            catch (Exception)
            {
                UploadButton.IsEnabled = true;
                ProgressBar.IsEnabled = false;
                ProgressBar.Visibility = Visibility.Collapsed;
            }
            finally
            {
                GCHelper.Collect(actualBitmap);
            }
        }

        /// <summary>
        /// Runs when the upload finishes and moves its work onto the UI thread, where the controls
        /// and message boxes live. An error shows the failure message. Success with a result shows
        /// the success message and returns to main. Only while the after-save action is still
        /// undefined, it also asks whether to keep Facebook sharing. No error and no result only
        /// resets the controls.
        /// </summary>
        void OnUploadCompleted(FacebookWorkItem item)
        {
            Dispatcher.BeginInvoke(() =>
            {
                UploadButton.IsEnabled = true;
                ProgressBar.IsEnabled = false;
                ProgressBar.Visibility = Visibility.Collapsed;

                if (item.Error == null)
                {
                    // Display success message and navigate to the main photo if the operation was successful
                    if (item.Result != null)
                    {
                        CydemexApplication.Instance.UserHistorySteps.Add("Succeeded");
                        MessageBox.Show(Strings.ShareOnFacebookUploadSucceeded, Strings.AppTitle, MessageBoxButton.OK);
                        CydemexApplication.Instance.MainPage.NavigateToMain();

                        AnalyticsHelper.Instance.Track("Share", "Facebook");

                        // Show ActionAfterSave popup if required and store the result
                        if (AppSettings.Current.ActionAfterSave == ActionAfterSave.NotDefined)
                        {
                            var result = MessageBox.Show(Strings.ShareOnFacebookAfterSaveMsg, Strings.AppTitle, MessageBoxButton.OKCancel);
                            // OK stores ShareOnFacebook and anything else stores None, so the
                            // question is not asked again.
                            if (result == MessageBoxResult.OK || result == MessageBoxResult.Yes)
                                AppSettings.Current.ActionAfterSave = ActionAfterSave.ShareOnFacebook;
                            else
                                AppSettings.Current.ActionAfterSave = ActionAfterSave.None;
                        }
                    }
                }
                else
                {
                    // Display error message that upload operation failed
                    CydemexApplication.Instance.UserHistorySteps.Add("Failed");
                    MessageBox.Show(Strings.ShareOnFacebookUploadFailed, Strings.AppTitle, MessageBoxButton.OK);
                }
            });
        }

        /// <summary>
        /// Enter moves focus to the upload button rather than starting an upload.
        /// </summary>
        private void TitleText_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter && this.UploadButton.IsEnabled)
            {
                this.UploadButton.Focus();
                e.Handled = true;
            }
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            TitleText.Text = this.Caption;
        }

        private void TitleText_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Saved on every keystroke, so the caption is kept after the control closes.
            this.Caption = TitleText.Text;
        }

        #endregion
    }
}
