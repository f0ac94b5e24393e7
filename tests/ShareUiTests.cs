using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using Microsoft.Phone.Marketplace;
using PhoneHost;
using Services;
using SkiaSharp;
using WP7.Cydemex.Imaging;
using WP7.Cydemex.UI;
using WP7.Cydemex.UI.Assets;
using Xunit;

namespace WP7.Cydemex.Tests
{
    /// <summary>
    /// The sharing screens driven as the user does, against stubs/Services on a free port.
    /// </summary>
    [Collection("UI")]
    public class ShareUiTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "shareui-" + Guid.NewGuid().ToString("N"));
        private readonly string _photo;
        private ServicesServer _server;
        private Phone _phone;

        public ShareUiTests()
        {
            Directory.CreateDirectory(_folder);
            _photo = Path.Combine(_folder, "photo.jpg");
            // Noise: its JPEG is larger than one write of the encoder, so a stream's spare
            // capacity past the JPEG's end would show.
            var random = new Random(1);
            using (var bitmap = new SKBitmap(1000, 500))
            {
                for (int x = 0; x < 1000; x++)
                {
                    for (int y = 0; y < 500; y++)
                    {
                        bitmap.SetPixel(x, y, new SKColor((byte)random.Next(256), (byte)(y / 2), 90));
                    }
                }
                File.WriteAllBytes(_photo, bitmap.Encode(SKEncodedImageFormat.Jpeg, 90).ToArray());
            }
        }

        public void Dispose()
        {
            LicenseInformation.SetTrial(true);
            AppSettings.Current.PersistExifData = true;
            if (_phone != null)
            {
                _phone.Quit();
            }
            if (_server != null)
            {
                _server.Dispose();
            }
            Directory.Delete(_folder, true);
        }

        /// <summary>
        /// Starts the services, the app (bought, unless in trial) with the photo open, and the share
        /// selector by the app bar button (share, or save with no action after save chosen yet).
        /// </summary>
        private Phone StartSharing(bool trial, string button, params string[] options)
        {
            _server = SharingServicesFixture.StartServices(Path.Combine(_folder, "received"), options);
            LicenseInformation.SetTrial(trial);
            AppSettings.Current.ActionAfterSave = ActionAfterSave.NotDefined;
            // Without EXIF the screens upload the encoder's own stream.
            AppSettings.Current.PersistExifData = false;

            var phone = _phone = Phone.Start(_photo, Path.Combine(_folder, "pictures"));
            phone.Tap(Strings.AppBarOpenButton);
            phone.Tap(button);
            Assert.Equal("ShareSelector", phone.Page.CurrentView);
            return phone;
        }

        /// <summary>
        /// Pumps the app until an answer from the network has arrived.
        /// </summary>
        internal static void Until(Phone phone, Func<bool> condition)
        {
            for (int i = 0; i < 200 && !condition(); i++)
            {
                Thread.Sleep(100);
                phone.Settle();
            }
            Assert.True(condition());
        }

        /// <summary>
        /// Taps upload on the share screen and checks the one photo the service stored is the JPEG
        /// of the photo fitted into 800x800, as the screen encodes it.
        /// </summary>
        private void UploadsTheJpeg(Phone phone, string view, string service, string succeeded)
        {
            Until(phone, () => phone.Page.CurrentView == view);
            phone.Tap("UploadButton");
            Until(phone, () => MessageBox.Shown.Contains(succeeded));
            Assert.Equal("Main", phone.Page.CurrentView);

            byte[] expected = null;
            WP7.Cydemex.UI.Utils.SaveBitmap(CydemexApplication.Instance.Bitmap.AdjustBitmapSize(800, 500, true), CydemexApplication.Instance.ExifData,
                AppSettings.Current.JpegQuality, (stream, fileName) => expected = stream.ToArray());
            Assert.Equal(expected, File.ReadAllBytes(Directory.GetFiles(_server.Store, service + "-*.jpg").Single()));
            Assert.Equal(800, SKBitmap.Decode(expected).Width);
        }

        [Fact]
        public void ShareInTheTrialShowsTheNotAvailableMessage()
        {
            var phone = StartSharing(true, Strings.AppBarShareButton);
            MessageBox.Shown.Clear();

            phone.Tap("ShareOnFacebookButton");

            Assert.Equal(new[] { Strings.AppFeatureNotAvailableInTrial }, MessageBox.Shown);
            Assert.Equal("ShareSelector", phone.Page.CurrentView);
        }

        [Fact]
        public void AfterSaveShareInTheTrialShowsTheNotAvailableMessage()
        {
            var phone = StartSharing(true, Strings.AppBarShareButton);

            foreach (var action in new[] { ActionAfterSave.ShareOnFacebook, ActionAfterSave.ShareOnFlickr, ActionAfterSave.ShareOnTwitter })
            {
                phone.Back();
                AppSettings.Current.ActionAfterSave = action;
                MessageBox.Shown.Clear();

                phone.Tap(Strings.AppBarSaveButton);

                Assert.Equal(new[] { Strings.AppFeatureNotAvailableInTrial }, MessageBox.Shown);
                Assert.Equal("ShareSelector", phone.Page.CurrentView);
            }
        }

        [Fact]
        public void FacebookSignsInAndUploadsThePhoto()
        {
            var phone = StartSharing(false, Strings.AppBarShareButton);
            phone.Tap("ShareOnFacebookButton");
            UploadsTheJpeg(phone, "ShareOnFacebook", "facebook", Strings.ShareOnFacebookUploadSucceeded);
        }

        [Fact]
        public void FlickrAfterASaveSignsInAndUploadsThePhoto()
        {
            var phone = StartSharing(false, Strings.AppBarSaveButton);
            phone.Tap("ShareOnFlickrButton");
            UploadsTheJpeg(phone, "ShareOnFlickr", "flickr", Strings.ShareOnFlickrUploadSucceeded);
        }

        [Fact]
        public void FlickrSignInWithTheServicesDownSaysItCannotConnect()
        {
            var phone = StartSharing(false, Strings.AppBarShareButton);
            _server.Dispose();
            _server = null;
            phone.Tap("ShareOnFlickrButton");

            Until(phone, () => phone.Screen().Contains(Strings.FlickrLoginFailedMsg));
        }

        [Fact]
        public void TwitterUploadsThePhotoWithItsUserAndPassword()
        {
            var phone = StartSharing(false, Strings.AppBarShareButton);
            phone.Tap("ShareOnTwitterButton");
            phone.Set("UserText", "cydemex");
            phone.Set("PasswordText", "secret");
            // OK to the success message, then to the question whether to share after every save.
            MessageBox.Answer(MessageBoxResult.OK);
            MessageBox.Answer(MessageBoxResult.OK);
            UploadsTheJpeg(phone, "ShareOnTwitter", "twitpic", Strings.ShareOnTwitterUploadSucceeded);

            Assert.Single(MessageBox.Shown, Strings.ShareOnTwitterAfterSaveMsg);
            Assert.Equal(ActionAfterSave.ShareOnTwitter, AppSettings.Current.ActionAfterSave);
        }

        [Fact]
        public void ARefusedFacebookSignInReturnsToTheMainView()
        {
            var phone = StartSharing(false, Strings.AppBarShareButton, "--facebook-signin", "refuse");
            phone.Tap("ShareOnFacebookButton");

            Until(phone, () => phone.Page.CurrentView == "Main");
        }
    }
}
