/*
 * Runs the app's single page. It builds two application bars and three pivots of transformation
 * buttons, then shows the main view. A transformation button goes through OpenTransformation,
 * which records a history step, swaps in the transformation view and bar, gets a presenter from
 * TransformationPresenterFactory and listens for its Success or Fail. ShowScreen and
 * NavigateToMain both call ReleasePresenter first, so only one presenter is attached at a time.
 * The photo, its bytes, EXIF data, modified flag and history steps live on
 * CydemexApplication.Instance, and CurrentView, set by ShowView, decides what the Back key does.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Device.Location;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using Microsoft.Phone.Tasks;
using Microsoft.Xna.Framework.Media;
using WP7.Cydemex.ExifLibrary;
using WP7.Cydemex.Imaging;
using WP7.Cydemex.UI.Assets;
using WP7.Cydemex.UI.Controls;
using WP7.Cydemex.UI.Presenters;
using WP7.Cydemex.UI.Views;
using WP7.Cydemex.Utils;

namespace WP7.Cydemex.UI
{
    /// <summary>
    /// The app's one page. It shows the photo with the transformations by group, is the view the
    /// transformation presenters drive, and swaps the other screens (settings, about, photo
    /// information, sharing) in and out.
    /// </summary>
    public partial class MainPage : PhoneApplicationPage, ITransformationView
    {
        #region Transformation groups

        private static readonly ValidTransformationPresenter[] EditGroup =
        {
            ValidTransformationPresenter.AddWatermark, ValidTransformationPresenter.AspectRatio,
            ValidTransformationPresenter.Crop, ValidTransformationPresenter.Flip,
            ValidTransformationPresenter.PinchAndBloat, ValidTransformationPresenter.RedEyeRemoval,
            ValidTransformationPresenter.Resize, ValidTransformationPresenter.Rotate
        };

        /// <summary>
        /// Membership here picks the second pivot for any value not already in EditGroup.
        /// </summary>
        private static readonly ValidTransformationPresenter[] AdjustGroup =
        {
            ValidTransformationPresenter.AutoContrast, ValidTransformationPresenter.Bcg,
            ValidTransformationPresenter.BlackAndWhite, ValidTransformationPresenter.Blur,
            ValidTransformationPresenter.ColorBalance, ValidTransformationPresenter.Exposure,
            ValidTransformationPresenter.Grayscale, ValidTransformationPresenter.Hsl,
            ValidTransformationPresenter.Invert, ValidTransformationPresenter.Levels,
            ValidTransformationPresenter.LocalContrast, ValidTransformationPresenter.ManualSaturation,
            ValidTransformationPresenter.Normalize, ValidTransformationPresenter.RemoveNoise,
            ValidTransformationPresenter.ShadowsHighlights, ValidTransformationPresenter.Sharpen,
            ValidTransformationPresenter.SmartBlur, ValidTransformationPresenter.WhiteBalance
        };

        #endregion

        /// <summary>
        /// Both bars are built once in the constructor and swapped into ApplicationBar, while
        /// screens run with no bar.
        /// </summary>
        private ApplicationBar _mainBar;
        private ApplicationBar _transformationBar;

        /// <summary>
        /// InitializeComponent must run first, because the named elements used below are only
        /// assigned by its FindName calls.
        /// </summary>
        public MainPage()
        {
            InitializeComponent();

            CydemexApplication.Instance.MainPage = this;
            // The listener is fetched once for the transformation grid and handed to presenters
            // through the GestureListener property.
            GestureListener = GestureService.GetGestureListener(TransformationGridControl);
            TransformationGridControl.MouseLeftButtonDown += (sender, e) => HideHelp();

            // The bars must exist before NavigateToMain, which assigns _mainBar to ApplicationBar.
            CreateApplicationBars();
            FillTransformations();
            NavigateToMain();
        }

        #region ITransformationView

        public PhoneApplicationPage Page
        {
            get { return this; }
        }

        public Grid TransformationGrid
        {
            get { return TransformationGridControl; }
        }

        public Panel ConfigurationPanel
        {
            get { return SettingsPanel; }
        }

        public Image PreviewImage
        {
            get { return Preview; }
        }

        /// <summary>
        /// This is null while a screen is shown, since ShowScreen clears the bar, and the as cast
        /// also gives null for any bar of another type.
        /// </summary>
        public ApplicationBar AppBar
        {
            get { return ApplicationBar as ApplicationBar; }
        }

        public GestureListener GestureListener { get; private set; }

        public PageOrientation PageOrientation
        {
            get { return Orientation; }
        }

        public WriteableBitmap CurrentAfterPhoto { get; set; }

        /// <summary>
        /// The bar shows only strictly between 0 and 100. For example, 0 (set when a transformation
        /// opens) and 100 both collapse it, while 45 shows it.
        /// </summary>
        public void SetProgress(int percentage)
        {
            Progress.Value = percentage;
            Progress.Visibility = percentage > 0 && percentage < 100 ? Visibility.Visible : Visibility.Collapsed;
        }

        public void HideHelp()
        {
            HelpText.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Raised by PhoneApplicationPage_OrientationChanged with the same arguments it received.
        /// </summary>
        public event EventHandler<OrientationChangedEventArgs> PageOrientationChanged;

        #endregion

        /// <summary>
        /// The presenter of the open transformation, or null.
        /// </summary>
        public ITransformationPresenter CurrentPresenter { get; private set; }

        /// <summary>
        /// The name of what is shown: "Main", a transformation or a screen.
        /// </summary>
        public string CurrentView { get; private set; }

        #region Transformations

        /// <summary>
        /// Sorts each pivot's transformations with Order, makes one button per transformation
        /// carrying it in Tag, and stores the pivots on the application.
        /// </summary>
        private void FillTransformations()
        {
            var pivots = new Collection<TransformationPivot>
            {
                new TransformationPivot { Title = Strings.MainPageEditPivot },
                new TransformationPivot { Title = Strings.MainPageAdjustPivot },
                new TransformationPivot { Title = Strings.MainPageEffectsPivot }
            };

            // Every enum value is visited once, so each presenter gets exactly one button.
            foreach (ValidTransformationPresenter key in Enum.GetValues(typeof(ValidTransformationPresenter)))
            {
                var pivot = EditGroup.Contains(key) ? pivots[0] : AdjustGroup.Contains(key) ? pivots[1] : pivots[2];
                // The pattern inserts a space after a lowercase letter before an uppercase letter
                // or digit, and before an uppercase letter that starts a lowercase run.
                // "RedEyeRemoval" becomes "Red Eye Removal", while "Bcg" is left as it is. Each
                // value needs an icon resource: GetString returns null for a missing key, and new
                // Uri(null) throws.
                pivot.Transformations.Add(new Transformation
                {
                    // "BlackAndWhite" is shown as "Black And White".
                    Title = Regex.Replace(key.ToString(), "(?<=[a-z])(?=[A-Z0-9])|(?<=[0-9A-Z])(?=[A-Z][a-z])", " "),
                    Icon = new Uri(Images.ResourceManager.GetString(IconKey(key)), UriKind.Relative),
                    // Only the screens worked by touch have a help text.
                    Help = Strings.ResourceManager.GetString(key + "Help"),
                    PresenterKey = key
                });
            }

            foreach (var pivot in pivots)
            {
                // Sorting comes before the buttons are made, so the button order follows it.
                pivot.Order();

                var list = new StackPanel();
                foreach (var transformation in pivot.Transformations)
                {
                    var button = new Button { Content = transformation.Title, Tag = transformation };
                    button.Click += TransformationButton_Click;
                    list.Children.Add(button);
                }

                TransformationsPivot.Items.Add(new PivotItem { Header = pivot.Title, Content = new ScrollViewer { Content = list } });
            }

            CydemexApplication.Instance.TransformationPivots = pivots;
        }

        /// <summary>
        /// Each value has its icon under its own name, but for two.
        /// </summary>
        private static string IconKey(ValidTransformationPresenter key)
        {
            // For example, Crop maps to "CropIcon".
            switch (key)
            {
                case ValidTransformationPresenter.RandomEffect:
                    return "RandomIcon";
                case ValidTransformationPresenter.ShadowsHighlights:
                    return "ShadowHighlightIcon";
                default:
                    return key + "Icon";
            }
        }

        private void TransformationButton_Click(object sender, RoutedEventArgs e)
        {
            // Tag holds the Transformation that FillTransformations put there.
            OpenTransformation((Transformation)((Button)sender).Tag);
        }

        /// <summary>
        /// The presenters read the application bar when they are made, so it is set first.
        /// </summary>
        public void OpenTransformation(Transformation transformation)
        {
            // Without a loaded photo the button does nothing.
            if (CydemexApplication.Instance.Bitmap == null)
            {
                return;
            }

            // The step goes into the history that CydemexTicket prints under Steps.
            CydemexApplication.Instance.UserHistorySteps.AddLine(transformation.PresenterKey.ToString());
            ShowView(TransformationView, transformation.PresenterKey.ToString());
            ApplicationBar = _transformationBar;
            TransformationTitle.Text = transformation.Title;
            // A null help text becomes empty, and the help stays visible until the first tap on
            // the grid.
            HelpText.Text = transformation.Help ?? string.Empty;
            HelpText.Visibility = Visibility.Visible;
            // Hides the progress bar and drops any result left by the previous transformation.
            SetProgress(0);
            CurrentAfterPhoto = null;

            CurrentPresenter = TransformationPresenterFactory.Create(this, transformation.PresenterKey);
            // The handlers are attached before Initialize, so a Success or Fail raised during it
            // is not missed.
            CurrentPresenter.Success += Presenter_Success;
            CurrentPresenter.Fail += Presenter_Fail;
            CurrentPresenter.Initialize();
        }

        private void Presenter_Success(object sender, EventArgs e)
        {
            // NavigateToMain releases the presenter and sets PhotoImage from the application's
            // Bitmap, so an applied result appears on the main view.
            NavigateToMain();
        }

        /// <summary>
        /// A failed or cancelled run stays on the transformation, with its own bar back.
        /// </summary>
        private void Presenter_Fail(object sender, EventArgs e)
        {
            ApplicationBar = _transformationBar;
            CurrentPresenter.ReconfigureApplicationBar();
        }

        /// <summary>
        /// Unsubscribes before Release so the old presenter can no longer move this page. It does
        /// nothing when no presenter is open, so it can be called repeatedly.
        /// </summary>
        private void ReleasePresenter()
        {
            if (CurrentPresenter != null)
            {
                CurrentPresenter.Success -= Presenter_Success;
                CurrentPresenter.Fail -= Presenter_Fail;
                CurrentPresenter.Release();
                CurrentPresenter = null;
            }
        }

        #endregion

        #region Photo

        /// <summary>
        /// The result arrives in PhotoChooserTask_Completed.
        /// </summary>
        private void OpenPhoto()
        {
            var task = new PhotoChooserTask();
            task.Completed += PhotoChooserTask_Completed;
            task.Show();
        }

        /// <summary>
        /// The photo is scaled down to the largest size the settings allow; its bytes and EXIF data
        /// are kept for the next save.
        /// </summary>
        private void PhotoChooserTask_Completed(object sender, PhotoResult e)
        {
            // A cancelled choice, or one with no stream, leaves the current photo in place.
            if (e.TaskResult != TaskResult.OK || e.ChosenPhoto == null)
            {
                return;
            }

            var application = CydemexApplication.Instance;
            application.UserHistorySteps.AddLine("Open");

            // The bytes are read once and used both to decode the image and to read EXIF data.
            byte[] bytes = Utils.ReadStream(e.ChosenPhoto);
            var image = new BitmapImage();
            image.SetSource(new MemoryStream(bytes));
            var bitmap = new WriteableBitmap(image);
            int maximum = AppSettings.Current.OptimizeBitmap ? Constants.MAX_OPTIMIZED_DIMENSION : Constants.MAX_DIMENSION;

            // Either side over the limit triggers a resize, and equal is kept. With a limit of
            // 2048, a 3264×2448 photo is resized while a 2048×1536 one is left as it is.
            if (bitmap.PixelWidth > maximum || bitmap.PixelHeight > maximum)
            {
                bitmap = BitmapOps.AdjustBitmapSize(bitmap, maximum, maximum, true);
            }

            application.Bitmap = bitmap;
            application.BitmapStreamBytes = bytes;
            application.PhotoFileName = e.OriginalFileName;

            try
            {
                // A photo whose EXIF data cannot be read still opens, with ExifData set to null.
                application.ExifData = ExifFile.Read(new MemoryStream(bytes));
            }
            catch (Exception)
            {
                application.ExifData = null;
            }

            // A freshly opened photo counts as unmodified.
            application.BitmapModified = false;
            NavigateToMain();
        }

        /// <summary>
        /// Saves to the pictures with the watermark when the settings ask for it, then goes on as
        /// the action after save says.
        /// </summary>
        private void SavePhoto()
        {
            var application = CydemexApplication.Instance;

            // Saving without a photo does nothing.
            if (application.Bitmap == null)
            {
                return;
            }

            application.UserHistorySteps.AddLine("Save");
            WriteableBitmap bitmap = application.Bitmap;

            if (AppSettings.Current.Watermark.EnableOnSave)
            {
                // The watermark is rendered on the result of Clone, so application.Bitmap itself
                // stays without it.
                bitmap = bitmap.Clone();
                AppSettings.Current.Watermark.Render(bitmap);
            }

            // The callback writes the encoded stream into the phone's media library under the file
            // name it is given, disposing the library after each save.
            Utils.SaveBitmap(bitmap, application.ExifData, AppSettings.Current.JpegQuality, (stream, fileName) =>
            {
                using (var library = new MediaLibrary())
                {
                    library.SavePicture(fileName, stream);
                }
            });

            application.BitmapModified = false;

            // With None the page stays on the main view. Any other setting opens the share
            // selector with that action.
            if (AppSettings.Current.ActionAfterSave != ActionAfterSave.None)
            {
                ShowScreen(new ShareSelector(AppSettings.Current.ActionAfterSave), "ShareSelector");
            }
        }

        #endregion

        #region Navigation

        /// <summary>
        /// Exactly one of the three views is visible afterwards, or none if another element is
        /// passed. The name is what the Back handler compares with "Main".
        /// </summary>
        private void ShowView(UIElement view, string name)
        {
            MainView.Visibility = view == MainView ? Visibility.Visible : Visibility.Collapsed;
            TransformationView.Visibility = view == TransformationView ? Visibility.Visible : Visibility.Collapsed;
            ScreenPanel.Visibility = view == ScreenPanel ? Visibility.Visible : Visibility.Collapsed;
            CurrentView = name;
        }

        /// <summary>
        /// Screens set their own application bar, if any, once they are loaded.
        /// </summary>
        private void ShowScreen(UIElement screen, string name)
        {
            // Order matters: the presenter is released and the old screen removed before the new
            // one is added, so the panel holds a single screen.
            ReleasePresenter();
            ScreenPanel.Children.Clear();
            ApplicationBar = null;
            ShowView(ScreenPanel, name);
            ScreenPanel.Children.Add(screen);
        }

        /// <summary>
        /// The photo source is set each time, so the latest bitmap shows, or nothing when no photo
        /// is loaded.
        /// </summary>
        public void NavigateToMain()
        {
            ReleasePresenter();
            ScreenPanel.Children.Clear();
            ShowView(MainView, "Main");
            ApplicationBar = _mainBar;
            PhotoImage.Source = CydemexApplication.Instance.Bitmap;
        }

        public void NavigateToSettings(CydemexSettings.SettingsPivot pivot)
        {
            ShowScreen(new CydemexSettings(pivot), "Settings");
        }

        public void NavigateToWatermarkPreview()
        {
            // Without a photo, a blank bitmap of the page's current size is previewed instead.
            WriteableBitmap bitmap = CydemexApplication.Instance.Bitmap ?? new WriteableBitmap((int)ActualWidth, (int)ActualHeight);
            ShowScreen(new WatermarkPreview(bitmap, AppSettings.Current.Watermark), "WatermarkPreview");
        }

        public void NavigateToFeedback()
        {
            var ticket = new TicketView();
            ShowScreen(ticket, "Feedback");
            // The e-mail body is read from TicketText right after the view is made, so that text
            // must already be set by its constructor.
            new EmailService().ShowTask("Cydemex Photo Editor feedback", ticket.TicketText.Text);
        }

        /// <summary>
        /// The changelog is shown as plain text once it has been downloaded.
        /// </summary>
        public void NavigateToChangelog()
        {
            var text = new TextBlock { TextWrapping = TextWrapping.Wrap, Margin = new Thickness(12, 0, 12, 0) };
            ShowScreen(new ScrollViewer { Content = text }, "Changelog");
            // The download's callback sets the text through the Dispatcher, so the change is made
            // on the UI thread.
            CydemexApplication.DownloadChangelog(changelog => Dispatcher.BeginInvoke(() => text.Text = changelog.ToString()));
        }

        public void NavigateToFacebookLogin()
        {
            var login = new FacebookLogin();
            // On connection the login screen is replaced by the share screen, which receives the
            // token.
            login.Connected += (sender, e) => ShowScreen(new ShareOnFacebook(e.AccessToken), "ShareOnFacebook");
            ShowScreen(login, "FacebookLogin");
        }

        public void NavigateToFlickrLogin()
        {
            var login = new FlickrLogin();
            login.Connected += (sender, e) => ShowScreen(new ShareOnFlickr(e.AuthToken), "ShareOnFlickr");
            ShowScreen(login, "FlickrLogin");
        }

        public void NavigateToShareOnTwitter()
        {
            ShowScreen(new ShareOnTwitter(), "ShareOnTwitter");
        }

        private void NavigateToPhotoInformation()
        {
            // Photo information opens only when a photo is loaded.
            if (CydemexApplication.Instance.Bitmap != null)
            {
                ShowScreen(new PhotoInformation(), "PhotoInformation");
            }
        }

        public void NavigateToMaps(GeoCoordinate coordinate, bool loadPushpin)
        {
            // The map is centred on the coordinate, and a pushpin is added only when asked.
            var map = new PhotoGpsMap { Center = coordinate };

            if (loadPushpin)
            {
                map.Pushpins.Add(new PushpinModel { Location = coordinate });
            }

            ShowScreen(map, "Maps");
        }

        #endregion

        #region Application bars

        private void CreateApplicationBars()
        {
            // The order of the AddButton and AddMenuItem calls fixes the indexes in Buttons and
            // MenuItems that presenters use, so reordering them changes which control a presenter
            // switches.
            _mainBar = new ApplicationBar();
            AddButton(_mainBar, Strings.AppBarOpenButton, Images.GetPhoto, OpenPhoto);
            AddButton(_mainBar, Strings.AppBarSaveButton, Images.Save, SavePhoto);
            AddButton(_mainBar, Strings.AppBarShareButton, Images.SaveOrUpload,
                () => ShowScreen(new ShareSelector(ActionAfterSave.OpenSharePage), "ShareSelector"));
            AddButton(_mainBar, Strings.AppBarInfoButton, Images.Show, NavigateToPhotoInformation);
            AddMenuItem(_mainBar, Strings.AppBarSettingsMenuItem, () => NavigateToSettings(CydemexSettings.SettingsPivot.General));
            AddMenuItem(_mainBar, Strings.AppBarAboutMenuItem, () => ShowScreen(new AboutCydemex(), "About"));

            // The presenters enable menu item 0 and button 1 only for effects with settings.
            _transformationBar = new ApplicationBar();
            // This bar is installed only by OpenTransformation and Presenter_Fail, and both run
            // while CurrentPresenter is set.
            AddButton(_transformationBar, Strings.AppBarOKButton, Images.OK, () => CurrentPresenter.ApplyTransformation());
            // Toggles the settings panel between shown and hidden.
            AddButton(_transformationBar, Strings.AppBarSettingsButton, Images.Transformations, () =>
                SettingsPanel.Visibility = SettingsPanel.Visibility == Visibility.Visible ? Visibility.Collapsed : Visibility.Visible);
            // Cancel goes back through NavigateToMain, releasing the presenter without applying
            // its result.
            AddButton(_transformationBar, Strings.AppBarCancelButton, Images.Cancel, NavigateToMain);
            AddMenuItem(_transformationBar, Strings.AppBarResetMenuItem, () => CurrentPresenter.Reset());
        }

        /// <summary>
        /// Each click runs the action and ignores the event arguments.
        /// </summary>
        private static void AddButton(ApplicationBar bar, string text, string icon, Action action)
        {
            var button = new ApplicationBarIconButton { Text = text, IconUri = new Uri(icon, UriKind.Relative) };
            button.Click += (sender, e) => action();
            bar.Buttons.Add(button);
        }

        private static void AddMenuItem(ApplicationBar bar, string text, Action action)
        {
            var item = new ApplicationBarMenuItem { Text = text };
            item.Click += (sender, e) => action();
            bar.MenuItems.Add(item);
        }

        #endregion

        #region Page events

        private void PhoneApplicationPage_OrientationChanged(object sender, OrientationChangedEventArgs e)
        {
            if (PageOrientationChanged != null)
            {
                PageOrientationChanged(this, e);
            }
        }

        /// <summary>
        /// While an effect runs its presenter takes Back (it aborts the run). Otherwise Back leaves
        /// a transformation or screen for the main view, and from there leaves the app.
        /// </summary>
        private void PhoneApplicationPage_BackKeyPress(object sender, CancelEventArgs e)
        {
            // Returning here leaves e.Cancel untouched.
            if (CurrentPresenter != null && CurrentPresenter.IsRunning)
            {
                return;
            }

            // On the main view the event is not cancelled, so the default Back behaviour follows.
            if (CurrentView != "Main")
            {
                NavigateToMain();
                e.Cancel = true;
            }
        }

        #endregion
    }
}
