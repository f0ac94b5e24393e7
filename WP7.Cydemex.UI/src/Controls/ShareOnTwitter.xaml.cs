/*
 * Lets the user post the current application bitmap to Twitter with a username, password and
 * message. Each text field writes its value to persisted settings on every change, and Loaded
 * reads the values back, so the form keeps its contents between visits. The password is stored
 * only while the remember box is checked, but the upload always sends the in-memory
 * _enteredPassword. UploadButton_Click shrinks the bitmap, may add a watermark, saves it as JPEG
 * and passes the bytes to TwitterApi.UploadPhoto from a dispatched callback. OnUploadCompleted
 * restores the button and progress bar on the UI thread and reports the outcome.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Microsoft.Phone.Controls;
using WP7.Cydemex.Imaging;
using WP7.Cydemex.Sharing;
using WP7.Cydemex.UI.Assets;
using WP7.Cydemex.Utils;

namespace WP7.Cydemex.UI.Controls
{
    public partial class ShareOnTwitter
    {
        /// <summary>
        /// Setting keys under which the form values are stored; the four properties below read and
        /// write through them.
        /// </summary>
        private const string UserKey = "ShareOnTwitterUsernameKey";
        private const string PasswordKey = "ShareOnTwitterPasswordKey";
        private const string RememberPasswordKey = "ShareOnTwitterRememberPasswordKey";
        private const string MessageKey = "ShareOnTwitterMessageKey";

        /// <summary>
        /// Password typed in this session; it is what the upload sends, whether or not it is also
        /// stored.
        /// </summary>
        private string _enteredPassword = String.Empty;

        public ShareOnTwitter()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Each property reads Settings.Current on every access, passing String.Empty or false as
        /// the default, and writes back on set, so the control caches nothing.
        /// </summary>
        private string Username
        {
            get { return Settings.Current.GetValue(UserKey, String.Empty); }
            set { Settings.Current.SetValue(UserKey, value); }
        }

        private string Password
        {
            get { return Settings.Current.GetValue(PasswordKey, String.Empty); }
            set { Settings.Current.SetValue(PasswordKey, value); }
        }

        private bool RememberPassword
        {
            get { return Settings.Current.GetValue(RememberPasswordKey, false); }
            set { Settings.Current.SetValue(RememberPasswordKey, value); }
        }

        private string Message
        {
            get { return Settings.Current.GetValue(MessageKey, String.Empty); }
            set { Settings.Current.SetValue(MessageKey, value); }
        }

        private void UploadButton_Click(object sender, RoutedEventArgs e)
        {
            String username = Username;
            // The password comes from the field, not from settings; with remember unchecked the
            // stored Password is empty while this field still holds the typed text.
            String password = _enteredPassword;
            var message = Message;

            // A missing username or password ends the click silently, before the button is
            // disabled; an empty message is still sent.
            if (String.IsNullOrEmpty(username) || String.IsNullOrEmpty(password)) return;

            WriteableBitmap bitmap = null;

            try
            {
                CydemexApplication.Instance.UserHistorySteps.Add("Upload");

                // The button stays disabled until OnUploadCompleted or the catch below turns it
                // back on, and while it is disabled the Enter key no longer moves focus.
                UploadButton.IsEnabled = false;
                ProgressBar.IsEnabled = true;
                ProgressBar.Visibility = Visibility.Visible;

                var originWidth = CydemexApplication.Instance.Bitmap.PixelWidth;
                var originHeight = CydemexApplication.Instance.Bitmap.PixelHeight;

                // Each side is capped at 800 separately: a 1200 x 600 image passes 800 and 600,
                // while a 500 x 300 image passes its own size.
                bitmap = BitmapOps.AdjustBitmapSize(CydemexApplication.Instance.Bitmap,
                    Math.Min(originWidth, 800), Math.Min(originHeight, 800), true);

                // Watermarking, saving and the upload call run later from the dispatcher queue,
                // after this handler has returned.
                Dispatcher.BeginInvoke(() =>
                {
                    if (AppSettings.Current.Watermark.EnableOnShare)
                    {
                        CydemexApplication.Instance.UserHistorySteps.Add("AddWatermark");

                        AppSettings.Current.Watermark.Render(bitmap);

                        AnalyticsHelper.Instance.Track("Image", "AddWatermark");
                    }

                    Utils.SaveBitmap(bitmap, CydemexApplication.Instance.ExifData, AppSettings.Current.JpegQuality,
                        (stream, fileName) =>
                        {
                            // The saved stream is copied into a byte array for the upload, and
                            // OnUploadCompleted receives the outcome.
                            TwitterApi.UploadPhoto(username, password, MimeType.Jpeg,
                            stream.ToArray(), message, OnUploadCompleted);
                        });
                });
            }
            catch (Exception)
            {
                // Only exceptions thrown before the dispatched work runs reach this handler; the
                // button and progress bar are restored so the user can try again.
                UploadButton.IsEnabled = true;
                ProgressBar.IsEnabled = false;
                ProgressBar.Visibility = Visibility.Collapsed;
            }
            finally
            {
                GCHelper.Collect(bitmap);
            }
        }

        private void OnUploadCompleted(TwitterWorkItem item)
        {
            // Going through the dispatcher makes the control updates and message boxes run on the
            // UI thread, whichever thread calls back.
            Dispatcher.BeginInvoke(() =>
            {
                UploadButton.IsEnabled = true;
                ProgressBar.IsEnabled = false;
                ProgressBar.Visibility = Visibility.Collapsed;

                // Success needs both no error and a non-null result; with no error and a null
                // result the controls are restored but nothing is shown or recorded.
                if (item.Error == null)
                {
                    if (item.Result != null)
                    {
                        CydemexApplication.Instance.UserHistorySteps.Add("Succeeded");

                        MessageBox.Show(Strings.ShareOnTwitterUploadSucceeded, Strings.AppTitle, MessageBoxButton.OK);

                        CydemexApplication.Instance.MainPage.NavigateToMain();

                        AnalyticsHelper.Instance.Track("Share", "Twitter");

                        // The app asks only while no after-save action is set. Declining stores
                        // None, so the question is not asked again.
                        if (AppSettings.Current.ActionAfterSave == ActionAfterSave.NotDefined)
                        {
                            var choice = MessageBox.Show(Strings.ShareOnTwitterAfterSaveMsg, Strings.AppTitle, MessageBoxButton.OKCancel);
                            if (choice == MessageBoxResult.Yes || choice == MessageBoxResult.OK)
                            {
                                AppSettings.Current.ActionAfterSave = ActionAfterSave.ShareOnTwitter;
                            }
                            else
                            {
                                AppSettings.Current.ActionAfterSave = ActionAfterSave.None;
                            }
                        }
                    }
                }
                else
                {
                    CydemexApplication.Instance.UserHistorySteps.Add("Failed");

                    MessageBox.Show(Strings.ShareOnTwitterUploadFailed, Strings.AppTitle, MessageBoxButton.OK);
                }
            });
        }

        #region Key press

        /// <summary>
        /// Enter moves focus from username to password to message to the upload button, one step
        /// per press, and only while no upload is running; marking the event handled stops the key
        /// from being processed further.
        /// </summary>
        private void UserText_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter && UploadButton.IsEnabled)
            {
                PasswordText.Focus();

                e.Handled = true;
            }
        }

        private void PasswordText_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter && UploadButton.IsEnabled)
            {
                MessageText.Focus();

                e.Handled = true;
            }
        }

        private void MessageText_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter && UploadButton.IsEnabled)
            {
                UploadButton.Focus();

                e.Handled = true;
            }
        }

        #endregion


        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            UserText.Text = Username;
            // When remembering is off, any stored password is wiped at load, so none carries over
            // from an earlier session.
            if (RememberPassword)
            {
                PasswordText.Password = Password;
            }
            else
            {
                Password = String.Empty;
            }
            CheckRememberPassword.IsChecked = RememberPassword;
            MessageText.Text = Message;
        }

        private void UserText_TextChanged(object sender, TextChangedEventArgs e)
        {
            Username = UserText.Text;
        }

        private void PasswordText_PasswordChanged(object sender, RoutedEventArgs e)
        {
            _enteredPassword = PasswordText.Password;
            // The password is also stored only while remember is on, so the stored copy follows
            // each keystroke.
            if (RememberPassword)
            {
                Password = _enteredPassword;
            }
        }

        private void MessageText_TextChanged(object sender, TextChangedEventArgs e)
        {
            Message = MessageText.Text;
        }

        private void RememberPassword_Checked(object sender, RoutedEventArgs e)
        {
            RememberPassword = true;
            // Checking the box stores whatever has been typed so far; unchecking it clears the
            // stored copy.
            Password = _enteredPassword;
        }

        private void RememberPassword_Unchecked(object sender, RoutedEventArgs e)
        {
            RememberPassword = false;
            Password = String.Empty;
        }
    }
}
