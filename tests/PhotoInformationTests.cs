/*
 * Opens a synthetic photo's information view and checks its EXIF fields, size, histogram analysis,
 * auto-correct and map. MakePhoto builds a dark, low-contrast 64 by 48 JPEG with Artist, Software
 * and GPS tags, and OpenInformation starts the app on it and taps Open, then Info. With the trial
 * the map shows a message, an out-of-range position opens nothing, and a valid one opens the map,
 * where a held pin is saved back as GPS tags. Dispose restores the trial state before deleting the
 * folder, because the license setting outlives a single test.
 */
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Controls.Maps;
using Microsoft.Phone.Marketplace;
using PhoneHost;
using SkiaSharp;
using WP7.Cydemex.ExifLibrary;
using WP7.Cydemex.UI;
using WP7.Cydemex.UI.Assets;
using Xunit;

namespace WP7.Cydemex.Tests
{
    [Collection("UI")]
    public class PhotoInformationTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "info-" + Guid.NewGuid().ToString("N"));
        private readonly string _photo;
        private readonly string _pictures;

        public PhotoInformationTests()
        {
            Directory.CreateDirectory(_folder);
            _photo = Path.Combine(_folder, "photo.jpg");
            _pictures = Path.Combine(_folder, "pictures");
            // Written before any test starts the app, and AnOutOfRangePositionOpensNoMap
            // overwrites it.
            File.WriteAllBytes(_photo, MakePhoto());
        }

        public void Dispose()
        {
            LicenseInformation.SetTrial(true);
            Directory.Delete(_folder, true);
        }

        /// <summary>
        /// A dark, flat JPEG with Artist, Software and a GPS position (47°38'22.66" N, 122°7'39.77" W,
        /// or at other degrees north).
        /// </summary>
        internal static byte[] MakePhoto(uint latitudeDegrees = 47)
        {
            byte[] jpeg;
            using (var bitmap = new SKBitmap(64, 48))
            {
                for (int y = 0; y < 48; y++)
                {
                    for (int x = 0; x < 64; x++)
                    {
                        // Red runs 20 to 51 across and green 20 to 43 down, with blue fixed at 30.
                        // This narrow dark range gives the too-dark and low-contrast results.
                        bitmap.SetPixel(x, y, new SKColor((byte)(20 + x / 2), (byte)(20 + y / 2), 30));
                    }
                }
                jpeg = bitmap.Encode(SKEncodedImageFormat.Jpeg, 95).ToArray();
            }

            var exif = ExifFile.Read(new MemoryStream(jpeg));
            exif.Properties[ExifTag.Artist] = new ExifAscii(ExifTag.Artist, "Ada");
            exif.Properties[ExifTag.Software] = new ExifAscii(ExifTag.Software, "Cydemex Tests");
            exif.Properties[ExifTag.GPSLatitude] = new GpsLatitudeLongitude(ExifTag.GPSLatitude,
                new[] { new MathEx.UFraction32(latitudeDegrees, 1), new MathEx.UFraction32(38, 1), new MathEx.UFraction32(2266, 100) });
            exif.Properties[ExifTag.GPSLatitudeRef] = new ExifEnumProperty<GpsLatitudeRef>(ExifTag.GPSLatitudeRef, GpsLatitudeRef.North);
            exif.Properties[ExifTag.GPSLongitude] = new GpsLatitudeLongitude(ExifTag.GPSLongitude,
                new[] { new MathEx.UFraction32(122, 1), new MathEx.UFraction32(7, 1), new MathEx.UFraction32(3977, 100) });
            exif.Properties[ExifTag.GPSLongitudeRef] = new ExifEnumProperty<GpsLongitudeRef>(ExifTag.GPSLongitudeRef, GpsLongitudeRef.West);
            // The save starts from a fresh stream over the plain JPEG, and the returned bytes
            // carry the new EXIF segment.
            return exif.SaveExifData(new MemoryStream(jpeg)).ToArray();
        }

        /// <summary>
        /// Starts the app, opens the photo and shows its information.
        /// </summary>
        private Phone OpenInformation()
        {
            var phone = Phone.Start(_photo, _pictures);
            phone.Tap(Strings.AppBarOpenButton);
            phone.Tap(Strings.AppBarInfoButton);
            return phone;
        }

        private static string Text(Phone phone, string name)
        {
            // A missing element makes .Text throw on null, and an element of another type fails
            // the cast.
            return ((TextBlock)phone.Find(name)).Text;
        }

        [Fact]
        public void InformationShowsExifSizeAndAnalysisAndAutoCorrectChangesThePhoto()
        {
            var phone = OpenInformation();

            Assert.Equal("PhotoInformation", phone.Page.CurrentView);
            Assert.Equal("Ada", Text(phone, "ArtistText"));
            // The display adds "  =)" after the stored Software value.
            Assert.Equal("Cydemex Tests  =)", Text(phone, "SoftwareText"));
            Assert.StartsWith("64 x 48 px", Text(phone, "SizeText"));
            Assert.NotNull(((Image)phone.Find("HistogramImage")).Source);
            Assert.Equal(Strings.PhotoInfoTooDarkResult, Text(phone, "BrightnessText"));
            Assert.Equal(Strings.PhotoInfoLowContrastResult, Text(phone, "ContrastText"));

            // ToArray copies the pixels, so the comparison still holds if auto-correct rewrites
            // the same array in place.
            var before = CydemexApplication.Instance.Bitmap.Pixels.ToArray();
            phone.Tap("AutoCorrectButton");

            Assert.Equal("Main", phone.Page.CurrentView);
            Assert.True(CydemexApplication.Instance.BitmapModified);
            Assert.NotEqual(before, CydemexApplication.Instance.Bitmap.Pixels);
            phone.Quit();
        }

        [Fact]
        public void TheMapIsATrialMessageInTheTrial()
        {
            var phone = OpenInformation();
            // Counting before the tap isolates the one message the trial map button must add.
            int shown = MessageBox.Shown.Count;

            phone.Tap("MapsButton");

            Assert.Equal("PhotoInformation", phone.Page.CurrentView);
            Assert.Equal(shown + 1, MessageBox.Shown.Count);
            phone.Quit();
        }

        [Fact]
        public void AnOutOfRangePositionOpensNoMap()
        {
            // 120° north: the coordinate is rejected and the map dropped, not shown with a wrong pin.
            File.WriteAllBytes(_photo, MakePhoto(120));
            // A full license takes the map button past the trial message to the position check.
            LicenseInformation.SetTrial(false);
            var phone = OpenInformation();

            phone.Tap("MapsButton");

            Assert.Equal("PhotoInformation", phone.Page.CurrentView);
            phone.Quit();
        }

        [Fact]
        public void TheMapSearchesPinsAndTheSavedPhotoCarriesThePosition()
        {
            using (var server = SharingServicesFixture.StartServices(Path.Combine(_folder, "received")))
            {
                LicenseInformation.SetTrial(false);

                var phone = OpenInformation();
                phone.Tap("MapsButton");
                Assert.Equal("Maps", phone.Page.CurrentView);

                phone.Tap(Strings.MapsAppBarSearch);
                phone.Set("QueryText", "48.8584, 2.2945");
                phone.Tap("GeocodeRequestButton");
                var map = (Map)phone.Find("MapControl");
                // Polls until the search moves the map centre to exactly the queried latitude.
                ShareUiTests.Until(phone, () => map.Center.Latitude == 48.8584);
                Assert.Equal(2.2945, map.Center.Longitude);

                // Holding at the map's centre pins the searched position, which OK then writes
                // into the photo.
                phone.Gesture("hold", new[] { new Point(map.ActualWidth / 2, map.ActualHeight / 2) }, null);
                phone.Tap(Strings.AppBarOKButton);
                Assert.True(CydemexApplication.Instance.BitmapModified);
                phone.Tap(Strings.AppBarSaveButton);
                phone.Quit();
            }

            var saved = Directory.GetFiles(_pictures).Single();
            var exif = ExifFile.Read(new MemoryStream(File.ReadAllBytes(saved)));
            // Four decimals allow for the position passing through degree, minute and second
            // fractions. A positive longitude of 2.2945 means the East reference.
            Assert.Equal(48.8584, ExifTests.Degrees(exif.Properties[ExifTag.GPSLatitude]), 4);
            Assert.Equal(2.2945, ExifTests.Degrees(exif.Properties[ExifTag.GPSLongitude]), 4);
            // The value is compared boxed, so the enum type must match as well as the value.
            Assert.Equal(GpsLatitudeRef.North, exif.Properties[ExifTag.GPSLatitudeRef].Value);
            Assert.Equal(GpsLongitudeRef.East, exif.Properties[ExifTag.GPSLongitudeRef].Value);
        }
    }
}
