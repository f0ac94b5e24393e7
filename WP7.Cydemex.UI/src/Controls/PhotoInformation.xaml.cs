/*
 * Fills a photo details panel from the application's current bitmap and Exif data when the control
 * loads. It shows the file name, artist, software and pixel size, finds a map position, draws a
 * colour histogram and runs a contrast, brightness and balance analysis that can reveal an
 * auto-correct button. The position comes from Exif GPS tags when all four are present; otherwise,
 * on a real device with GPS enabled, from the first report of a location watcher; otherwise it
 * keeps the constructor's defaults. The Maps button opens the map at that position, and the
 * auto-correct button replaces the shared bitmap with a gamma-normalized copy. Loaded subscribes
 * to page orientation changes, and Unloaded removes that handler and disposes any watcher.
 */
using System;
using System.Device.Location;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Microsoft.Phone.Controls;
using WP7.Cydemex.ExifLibrary;
using WP7.Cydemex.Imaging;
using WP7.Cydemex.Imaging.Effects;
using WP7.Cydemex.UI.Assets;
using WP7.Cydemex.Utils;

namespace WP7.Cydemex.UI.Controls
{
    public partial class PhotoInformation : UserControl
    {
        #region Members

        /// <summary>
        /// The position handed to the Maps page, overwritten by LoadGpsLocation either at once from
        /// Exif or later from the device watcher.
        /// </summary>
        private double _latitude;
        private double _longitude;
        /// <summary>
        /// True only when the position came from Exif GPS tags; it is passed to NavigateToMaps
        /// together with the coordinates.
        /// </summary>
        private bool _loadPushpin;
        /// <summary>
        /// Set only on the device-location path of LoadGpsLocation, and null otherwise.
        /// </summary>
        private GeoCoordinateWatcher _watcher;

        #endregion

        #region Constructors

        public PhotoInformation() 
        {
            InitializeComponent();

            // Fallback coordinates that stay in use when neither Exif GPS nor a device report is
            // available; they never get a pushpin.
            this._latitude = 47.639631;
            this._longitude = -122.127713;
            this._loadPushpin = false;
        }

        #endregion

        #region Methods

        #region Events

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Subscribe, then apply the current orientation at once so the title panel is right
            // before any change fires. The handler stays subscribed even when the method returns
            // early below, and Unloaded removes it.
            CydemexApplication.Instance.MainPage.PageOrientationChanged += new EventHandler<OrientationChangedEventArgs>(MainPage_PageOrientationChanged);
            MainPage_PageOrientationChanged(this, new OrientationChangedEventArgs(CydemexApplication.Instance.MainPage.PageOrientation));

            // Without a bitmap nothing can be shown, so the user goes back to the main page and
            // none of the labels are filled.
            if (CydemexApplication.Instance.Bitmap == null)
            {
                CydemexApplication.Instance.MainPage.NavigateToMain();
                return;
            }

            // Set file name
            var bitmap = CydemexApplication.Instance.Bitmap;
            var fileName = CydemexApplication.Instance.PhotoFileName;
            if (String.IsNullOrEmpty(fileName))
                fileName = Strings.PhotoInfoUndefined;
            this.FileNameText.Text = fileName;

            // Set Exif info
            var artistName = this.GetArtistNameFromExif();
            if (String.IsNullOrEmpty(artistName))
                artistName = Strings.PhotoInfoUndefined;
            this.ArtistText.Text = artistName;

            var softwareName = this.GetSoftwareFromExif();
            if (String.IsNullOrEmpty(softwareName))
                softwareName = Strings.PhotoInfoUndefined;

            // The Cydemex check is case-sensitive while the phone check is not; an undefined name
            // gets no suffix.
            if (softwareName.Contains("Cydemex") || softwareName.ToLower().Contains("windows phone"))
                softwareName += "  =)";
            else if (!softwareName.Equals(Strings.PhotoInfoUndefined))
                softwareName += "  :´(";
                
            this.SoftwareText.Text = softwareName;

            // Set size
            this.SizeText.Text = String.Format("{0} x {1} px ({2} MP)", bitmap.PixelWidth, bitmap.PixelHeight, bitmap.ComputeTotalMegapixels());

            // Load GPS info
            this.LoadGpsLocation();

            // Generate histogram and extract information
            var histogram = new Histogram(bitmap, Histogram.Sampling.Half);

            // Generate and display histogram graphic
            this.LoadHistogramGraph(histogram);

            // Analyze photo
            bool needAutoCorrect;
            // Only the intensity (luma) channel is analysed; individual channels are not checked.
            this.Analyze(histogram, Histogram.Channel.Intensity, out needAutoCorrect);
            // The button is only ever made visible here; nothing in this code hides it again.
            if (needAutoCorrect)
                this.AutoCorrectButton.Visibility = Visibility.Visible;
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // Removing a new delegate instance works because delegates with the same target and
            // method compare equal, so this undoes the subscription made in Loaded.
            CydemexApplication.Instance.MainPage.PageOrientationChanged -= new EventHandler<OrientationChangedEventArgs>(MainPage_PageOrientationChanged);

            // A watcher still waiting for its first report, or never started, is released here.
            if (this._watcher != null)
                this._watcher.Dispose();
        }

        /// <summary>
        /// Collapses the title panel for the three landscape values and shows it for every other
        /// orientation.
        /// </summary>
        void MainPage_PageOrientationChanged(object sender, OrientationChangedEventArgs e)
        {
            switch (e.Orientation)
            {
                case PageOrientation.Landscape:
                case PageOrientation.LandscapeLeft:
                case PageOrientation.LandscapeRight:
                    this.TitlePanel.Visibility = Visibility.Collapsed;
                    break;

                default:
                    this.TitlePanel.Visibility = Visibility.Visible;
                    break;
            }
        }

        #endregion

        /// <summary>
        /// Exceptions anywhere are swallowed. Fields assigned before the failure keep their new
        /// values and the rest keep the defaults. For example, if a GPS tag's value is not a
        /// GpsLatitudeLongitude, the as cast yields null, the next dereference throws, and the
        /// defaults remain.
        /// </summary>
        void LoadGpsLocation()
        {
            try
            {
                var exif = CydemexApplication.Instance.ExifData;
                if (exif == null)
                    return;

                // First, try to use GPS data from exif (if available)
                if (exif.Properties.ContainsKey(ExifTag.GPSLatitude) && exif.Properties.ContainsKey(ExifTag.GPSLatitudeRef) &&
                    exif.Properties.ContainsKey(ExifTag.GPSLongitude) && exif.Properties.ContainsKey(ExifTag.GPSLongitudeRef))
                {
                    var latitude = exif.Properties[ExifTag.GPSLatitude] as GpsLatitudeLongitude;
                    var longitude = exif.Properties[ExifTag.GPSLongitude] as GpsLatitudeLongitude;
                    var latitudeRef = (GpsLatitudeRef)exif.Properties[ExifTag.GPSLatitudeRef].Value;
                    var longitudeRef = (GpsLongitudeRef)exif.Properties[ExifTag.GPSLongitudeRef].Value;

                    // Degrees, minutes and seconds are each stored as a fraction and summed into
                    // decimal degrees, then negated for the South reference. For example, 10/1°,
                    // 30/1' and 36/1" S give -(10 + 0.5 + 0.01) = -10.51.
                    this._latitude = ((double)latitude.Degrees.Numerator / (double)latitude.Degrees.Denominator
                        + (double)latitude.Minutes.Numerator / (double)latitude.Minutes.Denominator / 60
                        + (double)latitude.Seconds.Numerator / (double)latitude.Seconds.Denominator / 3600) *
                        (latitudeRef == GpsLatitudeRef.South ? -1.0 : 1.0);

                    // Same conversion for longitude, negated for the West reference.
                    this._longitude = ((double)longitude.Degrees.Numerator / (double)longitude.Degrees.Denominator
                        + (double)longitude.Minutes.Numerator / (double)longitude.Minutes.Denominator / 60
                        + (double)longitude.Seconds.Numerator / (double)longitude.Seconds.Denominator / 3600) *
                        (longitudeRef == GpsLongitudeRef.West ? -1.0 : 1.0);

                    // Load pushpin
                    this._loadPushpin = true;
                }

                    // Otherwise, try to use the most recent device location
                else if (DeviceInformation.DeviceType == Microsoft.Devices.DeviceType.Device && AppSettings.Current.EnableGps)
                {
                    // Reached only on a physical device with the GPS setting on. The position is
                    // filled in asynchronously here, and _loadPushpin stays false.
                    try
                    {
                        // Get the latest GPS location asynchronous
                        GeoCoordinateWatcher watcher = new GeoCoordinateWatcher();
                        this._watcher = watcher;

                        // Without granted permission the watcher is never started, but it is still
                        // held in _watcher and disposed on unload.
                        if (watcher != null && watcher.Permission == GeoPositionPermission.Granted)
                        {

                            // Handles only the first report: the watcher is stopped and disposed
                            // at once and the coordinates are stored for a later Maps click. A
                            // click before this fires uses the earlier values. Nulling the local
                            // variable does not clear _watcher.
                            watcher.PositionChanged += (sender, args) =>
                            {
                                try
                                {
                                    watcher.Stop();
                                    watcher.Dispose();
                                    watcher = null;

                                    this._latitude = args.Position.Location.Latitude;
                                    this._longitude = args.Position.Location.Longitude;
                                }
                                catch (Exception) { }
                            };

                            // Start returns without waiting; reports arrive through
                            // PositionChanged.
                            watcher.Start();
                        }
                    }
                    catch (Exception) { }
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Each check that fires writes its result text and sets needAutoCorrect. Checks that share
        /// a label run in order, so when both are reported, low contrast overwrites high contrast
        /// and too bright overwrites too dark. Labels for checks that do not fire are left
        /// untouched.
        /// </summary>
        void Analyze(Histogram histogram, Histogram.Channel channel, out bool needAutoCorrect)
        {
            var analysis = new BitmapAnalysis(histogram, channel);
            needAutoCorrect = false;

            // High contrast
            if (analysis.HasHighContrast)
            {
                this.ContrastText.Text = Strings.PhotoInfoHighContrastResult;
                needAutoCorrect = true;
            }

            // Low contrast
            if (analysis.HasLowContrast)
            {
                this.ContrastText.Text = Strings.PhotoInfoLowContrastResult;
                needAutoCorrect = true;
            }

            // Too dark
            if (analysis.IsTooDark)
            {
                this.BrightnessText.Text = Strings.PhotoInfoTooDarkResult;
                needAutoCorrect = true;
            }

            // Too bright
            if (analysis.IsTooBright)
            {
                this.BrightnessText.Text = Strings.PhotoInfoTooBrightResult;
                needAutoCorrect = true;
            }

            // Not balanced
            if (analysis.IsNotBalanced)
            {
                this.BalanceText.Text = Strings.PhotoInfoNotBalancedResult;
                needAutoCorrect = true;
            }
        }

        /// <summary>
        /// Draws a 256-column image with one column per histogram bin. Red, green and blue bars are
        /// scaled by square roots against the largest intensity (Y) bin, which keeps small counts
        /// visible.
        /// </summary>
        void LoadHistogramGraph(Histogram histogram)
        {
            var max = 0.0;
            var height = this.HistogramImage.Height;
            var histogramToDraw = new WriteableBitmap(256, (int)height);
            var histogramPixels = histogramToDraw.Pixels;

            // Draw
            for (int i = 0; i < 256; i++)
                max = Math.Max(max, histogram[i].Y);
            // Square-root scaling: with height 100 and a largest Y count of 400, max becomes 20,
            // and an R count of 100 gives a bar of 100 * 10 / 20 = 50 pixels.
            max = Math.Sqrt(max);

            for (int x = 0; x < 256; x++)
            {
                var h = (int)(height * Math.Sqrt(histogram[x].R) / max);
                // Opaque red whose level rises with the bin, from 128 at x = 0 to 255 at x = 255.
                // The unchecked cast is needed because 0xff000000 does not fit in an int. All
                // three channels are OR-ed into the same pixels, so overlapping bars mix into
                // combined colours.
                var color = unchecked((int)0xff000000 | (128 + x / 2) << 16);
                // Rows fill from the bottom: y = 0 maps to row height - 1.
                for (int y = 0; y < h; y++)
                    histogramPixels[PixelOps.GetSafePixelPosition(256, (int)height, x, (int)height - y - 1)] |= color;
            }

            for (int x = 0; x < 256; x++)
            {
                var h = (int)(height * Math.Sqrt(histogram[x].G) / max);
                var color = unchecked((int)0xff000000 | (128 + x / 2) << 8);
                for (int y = 0; y < h; y++)
                    histogramPixels[PixelOps.GetSafePixelPosition(256, (int)height, x, (int)height - y - 1)] |= color;
            }

            for (int x = 0; x < 256; x++)
            {
                var h = (int)(height * Math.Sqrt(histogram[x].B) / max);
                var color = unchecked((int)0xff000000 | (128 + x / 2));
                for (int y = 0; y < h; y++)
                    histogramPixels[PixelOps.GetSafePixelPosition(256, (int)height, x, (int)height - y - 1)] |= color;
            }

            // Invalidate makes the changes written to Pixels appear when the bitmap is rendered.
            histogramToDraw.Invalidate();
            this.HistogramImage.Source = histogramToDraw;
        }

        /// <summary>
        /// Trial users get only the message. Otherwise the current coordinates and pushpin flag go
        /// to the Maps page. Any exception, for example while building the GeoCoordinate or
        /// navigating, is swallowed, and the click then does nothing.
        /// </summary>
        void MapsButton_Click(object sender, RoutedEventArgs e)
        {
            // Display not available feature message if the trial version is used
            if (CydemexApplication.Instance.IsTrial)
                CydemexApplication.Instance.DisplayFeatureNotAvailableInTrialMessage();

            // Navigate to maps page
            if (!CydemexApplication.Instance.IsTrial)
            {
                try
                {
                    GeoCoordinate coordinate = new GeoCoordinate(this._latitude, this._longitude);

                    CydemexApplication.Instance.UserHistorySteps.Add("Maps");
                    CydemexApplication.Instance.MainPage.NavigateToMaps(coordinate, this._loadPushpin);

                    AnalyticsHelper.Instance.Track("General", "Maps");
                }
                catch (Exception) { }
            }
        }

        /// <summary>
        /// History records AutoCorrect before the attempt, then Succeeded or Failed.
        /// </summary>
        void AutoCorrectButton_Click(object sender, RoutedEventArgs e)
        {
            CydemexApplication.Instance.UserHistorySteps.Add("AutoCorrect");

            try
            {
                // Normalize
                var gammaNormalize = new GammaNormalize();
                gammaNormalize.Source = CydemexApplication.Instance.Bitmap;
                // The shared bitmap is replaced by the normalized result and flagged as modified.
                // If an exception occurs before this assignment, the original bitmap stays.
                CydemexApplication.Instance.Bitmap = gammaNormalize.Apply();
                CydemexApplication.Instance.BitmapModified = true;
                // Clearing Source drops the effect's reference to the old bitmap before
                // GCHelper.Collect is called on the effect.
                gammaNormalize.Source = null;
                GCHelper.Collect(gammaNormalize);

                CydemexApplication.Instance.UserHistorySteps.Add("Succeeded");
                CydemexApplication.Instance.MainPage.NavigateToMain();
            }
            catch (Exception) 
            {
                CydemexApplication.Instance.UserHistorySteps.Add("Failed");
            };
        }

        #endregion

        #region Exif

        /// <summary>
        /// Returns an empty string when there is no Exif data or no Artist tag, and null when the
        /// tag's value is not a string; the caller treats both as undefined. GetSoftwareFromExif
        /// follows the same rules for the Software tag.
        /// </summary>
        String GetArtistNameFromExif()
        {
            var exif = CydemexApplication.Instance.ExifData;

            string artistName = String.Empty;

            try
            {
                if (exif != null && exif.Properties.ContainsKey(ExifTag.Artist))
                    artistName = exif.Properties[ExifTag.Artist].Value as String;
            }
            catch (Exception) { }

            return artistName;
        }

        String GetSoftwareFromExif()
        {
            var exif = CydemexApplication.Instance.ExifData;

            string softwareName = String.Empty;

            try
            {
                if (exif != null && exif.Properties.ContainsKey(ExifTag.Software))
                    softwareName = exif.Properties[ExifTag.Software].Value as String;
            }
            catch (Exception) { }

            return softwareName;
        }

        #endregion
    }
}
