/*
 * Lets the user pick a photo's GPS position on a Bing map and writes that position into the
 * application's shared EXIF data. A hold gesture on the map places a single pushpin and sets
 * PositionChanged. The OK button then turns that pin's latitude and longitude into degree, minute
 * and second fractions with hemisphere refs, replaces the four GPS tags and marks the bitmap as
 * modified before returning to the main page. The Zoom and Center setters clamp or filter values
 * and push them straight to MapControl, and the buttons, pushpins and geocode results all move the
 * map through them. The application bar and the hold handler are attached on Loaded, and the
 * handler is detached again on Unloaded.
 */
using Microsoft.Phone.Controls.Maps;
using Microsoft.Phone.Controls.Maps.Platform;
using Microsoft.Phone.Shell;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Device.Location;
using System.Collections.ObjectModel;
using WP7.Cydemex.UI.Assets;
using WP7.Cydemex.UI.Bing.Geocode;
using System.Windows.Input;
using Microsoft.Phone.Controls;
using WP7.Cydemex.ExifLibrary;

namespace WP7.Cydemex.UI.Controls
{
    public partial class PhotoGpsMap : UserControl
    {
        #region Constants

        /// <summary>
        /// The zoom used whenever the map jumps to a position: on start, on a tapped pin, on a new
        /// hold pin, on a geocode result and from the location button.
        /// </summary>
        private const double DefaultZoomLevel = 18;
        /// <summary>
        /// Zoom is clamped into MinZoomLevel..MaxZoomLevel, so Zoom = 25 stores 21 and Zoom = 0
        /// stores 1.
        /// </summary>
        private const double MaxZoomLevel = 21;
        private const double MinZoomLevel = 1;

        #endregion

        #region Static fields

        private static readonly GeoCoordinate DefaultLocation = new GeoCoordinate(47.639631, -122.127713);

        #endregion

        #region Member fields

        private readonly CredentialsProvider _credentialsProvider = new ApplicationIdCredentialsProvider("YOUR_BING_MAPS_KEY");
        /// <summary>
        /// In this class the collection holds at most one pin, because the hold handler clears it
        /// before adding; OKButton_Click reads element 0 of it.
        /// </summary>
        private readonly ObservableCollection<PushpinModel> _pushpins = new ObservableCollection<PushpinModel>();
        private double _zoom;
        private GeoCoordinate _center;

        #endregion

        #region Constructors

        public PhotoGpsMap()
        {
            // InitializeComponent must run first, because the Zoom and Center setters called by
            // InitializeDefaults write to MapControl, which stays null until InitializeComponent
            // looks it up.
            InitializeComponent();
            InitializeDefaults();
            // Makes the control its own binding source, so its markup can bind to
            // CredentialsProvider and Pushpins.
            DataContext = this;
        }

        #endregion

        #region Properties

        public CredentialsProvider CredentialsProvider
        {
            get { return _credentialsProvider; }
        }

        public double Zoom
        {
            get { return _zoom; }
            set
            {
                // Clamps before comparing, so a zoom-in click while already at 21 gives 21 again
                // and leaves the map untouched.
                var zoom = Math.Max(MinZoomLevel, Math.Min(MaxZoomLevel, value));
                if (_zoom != zoom)
                {
                    _zoom = zoom;
                    MapControl.ZoomLevel = zoom;
                }
            }
        }

        public GeoCoordinate Center
        {
            get { return _center; }
            set
            {
                // Only a differing value is stored and pushed to MapControl.Center.
                if (_center != value)
                {
                    _center = value;
                    MapControl.Center = value;
                }
            }
        }

        /// <summary>
        /// Set to true only by the hold handler after a pin is placed; OKButton_Click writes EXIF
        /// data only when it is true.
        /// </summary>
        public bool PositionChanged { get; set; }

        public ObservableCollection<PushpinModel> Pushpins
        {
            get { return _pushpins; }
        }

        #endregion

        #region Initialization methods

        private void InitializeDefaults()
        {
            // These go through the property setters, so the map control is moved to the default
            // view as well.
            Zoom = DefaultZoomLevel;
            Center = DefaultLocation;
            PositionChanged = false;
        }

        /// <summary>
        /// Replaces the main page's application bar with four buttons in this order: OK, location,
        /// search and map mode.
        /// </summary>
        private void LoadApplicationBar()
        {
            var appBar = new ApplicationBar()
            {
                Opacity = 0.7,
                IsVisible = true,
                IsMenuEnabled = true
            };

            var okButton = new ApplicationBarIconButton()
            {
                Text = Strings.AppBarOKButton,
                IconUri = new Uri(Images.OK, UriKind.Relative),
                IsEnabled = true
            };
            okButton.Click += OKButton_Click;

            var locationButton = new ApplicationBarIconButton()
            {
                Text = Strings.MapsAppBarLocation,
                IconUri = new Uri(Images.MapsLocation, UriKind.Relative),
                IsEnabled = true
            };
            locationButton.Click += LocationButton_Click;

            var searchButton = new ApplicationBarIconButton()
            {
                Text = Strings.MapsAppBarSearch,
                IconUri = new Uri(Images.MapsRoute, UriKind.Relative),
                IsEnabled = true
            };
            searchButton.Click += SearchButton_Click;

            var modeButton = new ApplicationBarIconButton()
            {
                Text = Strings.MapsAppBarMode,
                IconUri = new Uri(Images.MapsMode, UriKind.Relative),
                IsEnabled = true
            };
            modeButton.Click += ModeButton_Click;

            appBar.Buttons.Add(okButton);
            appBar.Buttons.Add(locationButton);
            appBar.Buttons.Add(searchButton);
            appBar.Buttons.Add(modeButton);

            CydemexApplication.Instance.MainPage.ApplicationBar = appBar;
        }

        #endregion

        #region Event handling methods

        private void ChangeMapMode()
        {
            // Toggles between the two modes: aerial switches to road, and road or any other mode
            // switches to aerial.
            if (MapControl.Mode is AerialMode)
            {
                MapControl.Mode = new RoadMode();
            }
            else
            {
                MapControl.Mode = new AerialMode(true);
            }
        }

        private void CenterLocation()
        {
            Center = DefaultLocation;
            Zoom = DefaultZoomLevel;
        }

        private void ButtonZoomIn_Click(object sender, RoutedEventArgs e)
        {
            Zoom += 1;
        }

        private void ButtonZoomOut_Click(object sender, RoutedEventArgs e)
        {
            Zoom -= 1;
        }

        private void Pushpin_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Assumes the sender is a Pushpin; any other sender gives null, and reading Location
            // from it throws.
            Center = (sender as Pushpin).Location;
            Zoom = DefaultZoomLevel;
        }

        #endregion

        #region Event handling methods

        private void OKButton_Click(object sender, EventArgs e)
        {
            try
            {
                if (PositionChanged)
                {
                    CydemexApplication.Instance.UserHistorySteps.Add("OK");

                    // Edit GPS EXIF data
                    var exifFile = CydemexApplication.Instance.ExifData;
                    // The old GPS values are removed first, so that the Add calls below start from
                    // a collection without these four tags.
                    exifFile.Properties.Remove(ExifLibrary.ExifTag.GPSLatitude);
                    exifFile.Properties.Remove(ExifLibrary.ExifTag.GPSLatitudeRef);
                    exifFile.Properties.Remove(ExifLibrary.ExifTag.GPSLongitude);
                    exifFile.Properties.Remove(ExifLibrary.ExifTag.GPSLongitudeRef);

                    // PositionChanged is set only after a pin is added, so element 0 exists on
                    // this path.
                    var lat = Pushpins[0].Location.Latitude;
                    var lon = Pushpins[0].Location.Longitude;

                    ExifLibrary.GpsLatitudeRef latRef =
                        lat < 0 ? ExifLibrary.GpsLatitudeRef.South : ExifLibrary.GpsLatitudeRef.North;

                    // The sign has already been stored in latRef, so the conversion below works on
                    // the absolute value.
                    lat = Math.Abs(lat);

                    // Splits decimal degrees into whole degrees, whole minutes and fractional
                    // seconds. For example, 12.5125 gives 12 degrees with 0.5125 left over,
                    // (int)(0.5125 * 60) = 30 minutes with 0.0125 left over, and 0.0125 * 3600 =
                    // about 45 seconds.
                    double deg_d = (int)lat;
                    lat = lat - deg_d;

                    double min_d = (int)(lat * 60);
                    lat = lat - (min_d / 60);

                    double sec_d = lat * 3600;
                    lat = lat - (sec_d / 3600);

                    // Degrees and minutes are whole numbers over 1; only the seconds keep a
                    // fractional part.
                    MathEx.UFraction32 d = new MathEx.UFraction32((uint)deg_d, 1);
                    MathEx.UFraction32 m = new MathEx.UFraction32((uint)min_d, 1);
                    MathEx.UFraction32 s = new MathEx.UFraction32(sec_d);

                    exifFile.Properties.Add(
                        ExifLibrary.ExifTag.GPSLatitude, 
                        new ExifLibrary.GpsLatitudeLongitude(ExifLibrary.ExifTag.GPSLatitude, new[] { d, m, s }));

                    exifFile.Properties.Add(
                        ExifLibrary.ExifTag.GPSLatitudeRef, 
                        new ExifLibrary.ExifEnumProperty<ExifLibrary.GpsLatitudeRef>(ExifLibrary.ExifTag.GPSLatitudeRef, latRef));


                    // Longitude takes the same path as latitude, but its sign chooses West for
                    // negative values and East otherwise.
                    ExifLibrary.GpsLongitudeRef lonRef =
                        lon < 0 ? ExifLibrary.GpsLongitudeRef.West : ExifLibrary.GpsLongitudeRef.East;

                    lon = Math.Abs(lon);

                    deg_d = (int)(lon);
                    lon = lon - deg_d;

                    min_d = (int)(lon * 60);
                    lon = lon - (min_d / 60);

                    sec_d = lon * 3600;
                    lon = lon - (sec_d / 3600);

                    d = new MathEx.UFraction32((uint)deg_d, 1);
                    m = new MathEx.UFraction32((uint)min_d, 1);
                    s = new MathEx.UFraction32(sec_d);

                    exifFile.Properties.Add(
                        ExifLibrary.ExifTag.GPSLongitude, 
                        new ExifLibrary.GpsLatitudeLongitude(ExifLibrary.ExifTag.GPSLongitude, new[] { d, m, s }));

                    exifFile.Properties.Add(
                        ExifLibrary.ExifTag.GPSLongitudeRef, 
                        new ExifLibrary.ExifEnumProperty<ExifLibrary.GpsLongitudeRef>(ExifLibrary.ExifTag.GPSLongitudeRef, lonRef));

                    // Reached only if every EXIF edit above succeeded. Any exception skips it and
                    // logs "Failed" instead.
                    CydemexApplication.Instance.UserHistorySteps.Add("Succeeded");
                    CydemexApplication.Instance.BitmapModified = true;

                    // Track this action in Web Analytics
                    AnalyticsHelper.Instance.Track("General", "Edit GPS");
                }
            }
            catch (Exception)
            {
                CydemexApplication.Instance.UserHistorySteps.Add("Failed");
            }
            finally
            {
                // Runs in every case: when nothing changed, after success and after failure. So OK
                // always leaves the map page.
                CydemexApplication.Instance.MainPage.NavigateToMain();
            }
        }

        private void LocationButton_Click(object sender, EventArgs e)
        {
            // Does nothing until a pin has been placed by a hold gesture.
            if (Pushpins.Count >= 1)
            {
                Center = Pushpins[0].Location;
                Zoom = DefaultZoomLevel;
            }
        }

        private void SearchButton_Click(object sender, EventArgs e)
        {
            if (SearchView.Visibility == Visibility.Visible)
            {
                SearchView.Visibility = Visibility.Collapsed;
            }
            else
            {
                SearchView.Visibility = Visibility.Visible;
            }
        }

        private void ModeButton_Click(object sender, EventArgs e)
        {
            ChangeMapMode();
        }

        private void GestureListener_Hold(object sender, Microsoft.Phone.Controls.GestureEventArgs e)
        {
            GeoCoordinate location;

            // The hold point is taken in map viewport coordinates; a point that does not map to a
            // location is ignored.
            if (MapControl.TryViewportPointToLocation(e.GetPosition(MapControl), out location) == true)
            {
                PushpinModel pushpin = new PushpinModel();
                pushpin.Location = location;
                pushpin.Icon = new Uri(Images.Camera, UriKind.Relative);

                // Clearing the collection before adding keeps a single pin, so a new hold moves
                // the photo position instead of adding a second one.
                Pushpins.Clear();
                Pushpins.Add(pushpin);

                Center = location;
                Zoom = DefaultZoomLevel;

                PositionChanged = true;
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // The application bar is rebuilt on every load, because it belongs to the shared main
            // page rather than to this control.
            LoadApplicationBar();

            // Set fade background
            SearchView.Background.Opacity = 0.5;

            // Map events
            CydemexApplication.Instance.MainPage.GestureListener.Hold += GestureListener_Hold;

            // Begin animations
            AnimFadeHelp.Begin();
        }

        /// <summary>
        /// Pairs with the subscription in UserControl_Loaded, so each load and unload adds and
        /// removes the handler once.
        /// </summary>
        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // Map events
            CydemexApplication.Instance.MainPage.GestureListener.Hold -= GestureListener_Hold;
        }

        #endregion

        #region Service (geocoding) methods

        private void GeocodeRequestButton_Click(object sender, RoutedEventArgs e)
        {
            // A query that is empty or only whitespace sends no request.
            if (QueryText.Text.Trim().Equals(string.Empty))
            {
                return;
            }

            try
            {
                //Create the service request.
                GeocodeRequest geocodeRequest = new GeocodeRequest();

                //Set the credentials using a valid Bing Maps Key
                geocodeRequest.Credentials = new Credentials();
                geocodeRequest.Credentials.ApplicationId = "YOUR_BING_MAPS_KEY";

                //Set the execution options.
                geocodeRequest.ExecutionOptions = new ExecutionOptions();
                // With faults suppressed, a service-side problem is expected to arrive in the
                // response rather than as a fault.
                geocodeRequest.ExecutionOptions.SuppressFaults = true;

                //Set the culture and the query.
                geocodeRequest.Culture = System.Threading.Thread.CurrentThread.CurrentUICulture.ToString();
                // The untrimmed text is sent; trimming is used only for the empty check above.
                geocodeRequest.Query = QueryText.Text;

                // Create the geocode service client
                var geocodeService = new GeocodeServiceClient();

                // The callback runs when the asynchronous call finishes. Exceptions raised in it
                // are rethrown there and do not reach the catch block below, which only sees
                // failures while the request is built or sent.
                geocodeService.GeocodeCompleted += (obj, args) =>
                    {
                        try
                        {
                            // Each condition guards the next: a failed or cancelled call, no
                            // results, or a first result with no locations all leave the map where
                            // it is.
                            if (args.Error == null &&
                                args.Cancelled == false &&
                                args.Result.Results.Count > 0 &&
                                args.Result.Results[0].Locations.Count > 0)
                            {
                                Center = args.Result.Results[0].Locations[0];
                                Zoom = DefaultZoomLevel;
                            }
                        }
                        catch (Exception ex)
                        {
                            throw ex;
                        }
                    };

                //Make the geocode request.
                geocodeService.GeocodeAsync(geocodeRequest);
            }
            catch (Exception)
            {
                // Shown only when building or starting the request throws.
                MessageBox.Show(Strings.MapsConnectionError, Strings.AppTitle, MessageBoxButton.OK);
            }
        }

        #endregion
    }
}
