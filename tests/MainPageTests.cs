/*
 * Drives the whole app through PhoneHost's Phone, tapping app-bar buttons and making gestures as a
 * user would, then inspecting CydemexApplication.Instance. The UI collection keeps these tests
 * from running in parallel with the others in that collection, since they share the application
 * singleton. Each test gets a temporary folder that Dispose removes, where MakePhoto writes a
 * synthetic JPEG and the app saves into the pictures subfolder. The tests cover listing every
 * transformation and checking it changes the photo, saving Sepia close to an offline Sepia, Back
 * cancelling a run, crop help hiding, and the random effect's spread.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Microsoft.Phone.Shell;
using PhoneHost;
using SkiaSharp;
using WP7.Cydemex.Controls;
using WP7.Cydemex.Imaging.Effects;
using WP7.Cydemex.UI;
using WP7.Cydemex.UI.Assets;
using WP7.Cydemex.UI.Presenters;
using Xunit;

namespace WP7.Cydemex.Tests
{
    /// <summary>
    /// The app as the phone starts it, driven through PhoneHost's Phone.
    /// </summary>
    [Collection("UI")]
    public class MainPageTests : IDisposable
    {
        /// <summary>
        /// xUnit builds the class once per test, so the new Guid gives each test its own folder.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "main-" + Guid.NewGuid().ToString("N"));
        private readonly string _pictures;

        public MainPageTests()
        {
            Directory.CreateDirectory(_folder);
            _pictures = Path.Combine(_folder, "pictures");
        }

        public void Dispose()
        {
            // Deletes recursively, taking the photo and any saved pictures with it.
            Directory.Delete(_folder, true);
        }

        /// <summary>
        /// A JPEG with a gradient and a few shapes, so every kind of edit has something to change.
        /// </summary>
        private string MakePhoto(int width, int height)
        {
            // Every call writes the same photo.jpg, so a later call in a test replaces the earlier
            // photo.
            string path = Path.Combine(_folder, "photo.jpg");

            using (var bitmap = new SKBitmap(width, height))
            using (var canvas = new SKCanvas(bitmap))
            using (var paint = new SKPaint())
            {
                // A diagonal gradient, a yellow circle a third of the way across and a black
                // rectangle give colour ramps, edges and flat areas.
                paint.Shader = SKShader.CreateLinearGradient(new SKPoint(0, 0), new SKPoint(width, height),
                    new[] { SKColors.DarkRed, SKColors.LightSkyBlue }, SKShaderTileMode.Clamp);
                canvas.DrawRect(0, 0, width, height, paint);
                paint.Shader = null;
                paint.Color = SKColors.Yellow;
                canvas.DrawCircle(width / 3f, height / 2f, height / 4f, paint);
                paint.Color = SKColors.Black;
                canvas.DrawRect(width / 2f, height / 8f, width / 4f, height / 4f, paint);
                File.WriteAllBytes(path, bitmap.Encode(SKEncodedImageFormat.Jpeg, 95).ToArray());
            }

            return path;
        }

        private static WriteableBitmap Decode(string path)
        {
            var image = new BitmapImage();
            image.SetSource(new MemoryStream(File.ReadAllBytes(path)));
            return new WriteableBitmap(image);
        }

        private static double MeanDifference(int[] a, int[] b)
        {
            // Compares the red, green and blue bytes of each packed pair, ignoring alpha, and
            // averages over pixels and channels. For 0xFF102030 against 0xFF0F2233 the sum is 1 +
            // 2 + 3 = 6, giving 2. Zip pairs pixels only up to the shorter array.
            return a.Zip(b, (x, y) => Math.Abs((x >> 16 & 255) - (y >> 16 & 255)) + Math.Abs((x >> 8 & 255) - (y >> 8 & 255)) + Math.Abs((x & 255) - (y & 255))).Average() / 3;
        }

        [Fact]
        public void StartingListsEveryTransformationAndRecordsTheLaunch()
        {
            var phone = Phone.Start(null, _pictures);

            var listed = CydemexApplication.Instance.TransformationPivots.SelectMany(p => p.Transformations).Select(t => t.PresenterKey);
            // The sorted presenter keys must equal the enum values, so each value has to appear
            // exactly once across all pivots.
            Assert.Equal(Enum.GetValues(typeof(ValidTransformationPresenter)).Cast<ValidTransformationPresenter>(), listed.OrderBy(k => k));
            Assert.Equal(73, phone.Visible().OfType<Button>().Count(b => b.Tag is Transformation));
            Assert.Contains("Launching", CydemexApplication.Instance.UserHistorySteps.ToString());
            Assert.Equal(Strings.AppBarOpenButton, ((ApplicationBarIconButton)phone.Page.ApplicationBar.Buttons[0]).Text);
            phone.Quit();
        }

        [Fact]
        public void SepiaAppliedAndSavedIsSepiaOfThePhoto()
        {
            string photo = MakePhoto(96, 64);
            var phone = Phone.Start(photo, _pictures);
            phone.Tap(Strings.AppBarOpenButton);
            phone.Tap("Sepia");
            Assert.Equal("Sepia", phone.Page.CurrentView);
            var log = AnalyticsHelper.Instance.Log;
            var logged = new List<string>();
            // The logger is swapped only around the OK tap, so just the event raised by applying
            // Sepia is captured, and then the original is put back.
            AnalyticsHelper.Instance.Log = e => logged.Add(e.Name);

            phone.Tap(Strings.AppBarOKButton);
            AnalyticsHelper.Instance.Log = log;
            Assert.Equal(new[] { "Sepia" }, logged);
            Assert.Equal("Main", phone.Page.CurrentView);
            Assert.True(CydemexApplication.Instance.BitmapModified);
            phone.Tap(Strings.AppBarSaveButton);
            phone.Quit();

            Assert.False(CydemexApplication.Instance.BitmapModified);
            // The same effect is run directly on the decoded source. The saved file went through
            // lossy JPEG encoding, so a mean difference under 3 per channel stands in for
            // equality.
            var expected = new Sepia { Source = Decode(photo) }.Apply();
            // Single fails if the save produced no file or more than one.
            var saved = Decode(Directory.GetFiles(_pictures).Single());
            Assert.Equal(expected.PixelWidth, saved.PixelWidth);
            Assert.True(MeanDifference(expected.Pixels, saved.Pixels) < 3);
        }

        [Fact]
        public void BackDuringARunCancelsItAndKeepsThePhoto()
        {
            // The large photo keeps Oil Paint running when Back is pressed.
            var phone = Phone.Start(MakePhoto(1600, 1200), _pictures);
            phone.Tap(Strings.AppBarOpenButton);
            phone.Tap("Oil Paint");
            var before = CydemexApplication.Instance.Bitmap;

            ((ApplicationBarIconButton)phone.Page.ApplicationBar.Buttons[0]).RaiseClick();
            // The click is raised directly, then the dispatcher is pumped for up to 30 seconds
            // until the first button reads Cancel while the run is under way.
            Dispatcher.Main.PumpUntil(() => ((ApplicationBarIconButton)phone.Page.ApplicationBar.Buttons[0]).Text == Strings.AppBarCancelButton, TimeSpan.FromSeconds(30));
            Assert.True(phone.Page.RaiseBackKeyPress());
            phone.Settle();

            // The same bitmap instance shows that the cancelled run replaced nothing.
            Assert.Same(before, CydemexApplication.Instance.Bitmap);
            Assert.Equal("OilPaint", phone.Page.CurrentView);
            Assert.Equal(Strings.AppBarOKButton, ((ApplicationBarIconButton)phone.Page.ApplicationBar.Buttons[0]).Text);
            phone.Quit();
        }

        /// <summary>
        /// Every value opens, shows its settings when its effect has any, and applies a change once
        /// its settings are moved off their defaults and the preview is touched as its help says.
        /// </summary>
        [Fact]
        public void EveryTransformationOpensAndChangesThePhoto()
        {
            var phone = Phone.Start(MakePhoto(128, 96), _pictures);
            var unchanged = new List<ValidTransformationPresenter>();

            foreach (var transformation in CydemexApplication.Instance.TransformationPivots.SelectMany(p => p.Transformations).ToList())
            {
                // A setting three quarters up may be too much for a small photo (Rain Drops' drops
                // no longer fit), so a quarter is tried as well.
                if (!AppliesAChange(phone, transformation, 0.75) && !AppliesAChange(phone, transformation, 0.25))
                {
                    // The quarter setting is tried only when three quarters made no change, and a
                    // key is recorded when neither did.
                    unchanged.Add(transformation.PresenterKey);
                }
            }

            phone.Quit();
            // The message lists every unchanged key, so one failure names all the transformations
            // that did nothing.
            Assert.True(unchanged.Count == 0, string.Join(", ", unchanged));
        }

        private static bool AppliesAChange(Phone phone, Transformation transformation, double fraction)
        {
            phone.Tap(Strings.AppBarOpenButton);
            var before = CydemexApplication.Instance.Bitmap;
            phone.Page.OpenTransformation(transformation);
            phone.Settle();
            Assert.NotNull(phone.Page.CurrentPresenter);

            // Lens Flare's one setting, its centre, is set by touch.
            var settings = phone.Page.ConfigurationPanel;
            // The settings check runs only for effect presenters whose second app-bar button is
            // enabled.
            if (phone.Page.CurrentPresenter is BaseEffectTransformationPresenter && ((ApplicationBarIconButton)phone.Page.ApplicationBar.Buttons[1]).IsEnabled
                && transformation.PresenterKey != ValidTransformationPresenter.LensFlare)
            {
                Assert.True(settings.Visibility == Visibility.Visible && settings.Children.Count > 0, transformation.Title);
            }

            MoveSettings(phone, transformation.PresenterKey, fraction);
            phone.Tap(Strings.AppBarOKButton);
            var after = CydemexApplication.Instance.Bitmap;
            phone.Page.NavigateToMain();

            // A new instance alone is not enough: the size or at least one pixel must also differ.
            return after != before && (after.PixelWidth != before.PixelWidth || after.PixelHeight != before.PixelHeight || !after.Pixels.SequenceEqual(before.Pixels));
        }

        /// <summary>
        /// Sliders go to the given fraction of their range, switches on, lists to their last
        /// option, numbers in text boxes to half and other text boxes get a text; the
        /// touch-driven ones are touched as their help says.
        /// </summary>
        private static void MoveSettings(Phone phone, ValidTransformationPresenter key, double fraction)
        {
            foreach (var element in phone.Visible().ToList())
            {
                int number;

                if (element is EditableSlider)
                {
                    var slider = (EditableSlider)element;
                    // For a 0 to 100 slider, 0.75 sets 75 and 0.25 sets 25.
                    slider.Value = slider.Minimum + (slider.Maximum - slider.Minimum) * fraction;
                }
                else if (element is ToggleButton)
                {
                    ((ToggleButton)element).IsChecked = true;
                }
                else if (element is Microsoft.Phone.Controls.ListPicker)
                {
                    var list = (Microsoft.Phone.Controls.ListPicker)element;
                    list.SelectedIndex = list.Items.Count - 1;
                }
                else if (element is TextBox)
                {
                    var text = (TextBox)element;
                    // Halving uses integer division, so 10 becomes 5 and 7 becomes 3. Any text
                    // that is not a number becomes Cydemex.
                    text.Text = int.TryParse(text.Text, out number) ? (number / 2).ToString() : "Cydemex";
                }
            }

            // Rotate and Flip get a drag straight down from (400, 100) to (400, 700). Red-eye
            // removal gets one tap near the top-left corner.
            if (key == ValidTransformationPresenter.Rotate || key == ValidTransformationPresenter.Flip)
            {
                phone.Gesture("drag", new[] { new Point(400, 100), new Point(400, 700) }, null);
            }
            else if (key == ValidTransformationPresenter.RedEyeRemoval)
            {
                phone.Gesture("tap", new[] { new Point(10, 10) }, null);
            }

            // Settle lets the moves and gestures take effect before the caller taps OK.
            phone.Settle();
        }

        [Fact]
        public void ADragOfTheCropFrameHidesTheHelp()
        {
            var phone = Phone.Start(MakePhoto(640, 480), _pictures);
            phone.Tap(Strings.AppBarOpenButton);
            phone.Tap("Crop");
            Assert.NotNull(phone.Find("HelpText"));

            // The drag is aimed at the element named Adorner, and the page must handle it for the
            // help to go.
            Assert.True(phone.Gesture("drag", new[] { new Point(100, 100), new Point(120, 110) }, "Adorner"));

            Assert.Null(phone.Find("HelpText"));
            phone.Quit();
        }

        [Fact]
        public void RandomEffectLandsOnEachOfItsPicks()
        {
            var phone = Phone.Start(null, _pictures);
            var picks = new HashSet<Type>();

            // The loop stops once 20 distinct presenter types appear, so there are up to 5000
            // creations for all of them to turn up. SpinWait puts a short busy delay between
            // creations.
            for (int i = 0; i < 5000 && picks.Count < 20; i++)
            {
                picks.Add(TransformationPresenterFactory.Create(phone.Page, ValidTransformationPresenter.RandomEffect).GetType());
                System.Threading.Thread.SpinWait(1000);
            }

            phone.Quit();
            Assert.Equal(20, picks.Count);
        }
    }
}
