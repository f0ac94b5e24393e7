using System;
using System.Windows;
using System.Windows.Media.Imaging;
using Microsoft.Phone.Marketplace;
using Microsoft.Phone.Tasks;
using WP7.Cydemex.ExifLibrary;
using WP7.Cydemex.UI.Assets;
using WP7.Cydemex.Utils;
using System.Collections.ObjectModel;
using System.Net;

namespace WP7.Cydemex.UI
{
    public class CydemexApplication
    {
        #region Singleton

        private static CydemexApplication _instance;

        /// <summary>
        /// Defines the routed event that indicates when the bitmap's IsModified
        /// boolean variable changes its value.
        /// </summary>
        public event RoutedPropertyChangedEventHandler<bool> BitmapModifiedPropertyChanged;

        /// <summary>
        /// Called when IsBitmapModified variable changes its value.
        /// Raises the RoutedPropertyChanged event.
        /// </summary>
        /// <param name="oldValue">True if had been set as true or false</param>
        /// <param name="newValue">True if is set as true, false if set as false</param>
        private void OnBitmapModifiedPropertyChanged(bool oldValue, bool newValue)
        {
            if (this.BitmapModifiedPropertyChanged != null)
            {
                this.BitmapModifiedPropertyChanged(this,
                    new RoutedPropertyChangedEventArgs<bool>(oldValue, newValue));
            }
        }

        public static CydemexApplication Instance
        {
            get
            {
                // The single instance is created on first access.
                if (CydemexApplication._instance == null)
                    CydemexApplication._instance = new CydemexApplication();
                return CydemexApplication._instance;
            }
        }

        private CydemexApplication()
        {
            Bitmap = null;
            BitmapStreamBytes = null;
            PhotoFileName = string.Empty;
            ExifData = null;
            TransformationPivots = null;
            BitmapModified = false;
            UserHistorySteps = new HistorySteps();
        }

        #endregion

        #region Trial support


        private LicenseInformation _license;
        
        public void DisplayFeatureNotAvailableInTrialMessage()
        {
            if (MessageBox.Show(Strings.AppFeatureNotAvailableInTrial,
                          Strings.AppTitle,
                          MessageBoxButton.OKCancel) == MessageBoxResult.OK)
            {
                Buy();
            }
        }

        public void Buy()
        {
            MarketplaceDetailTask marketPlaceDetailTask = new MarketplaceDetailTask();
            marketPlaceDetailTask.ContentType = MarketplaceContentType.Applications;
            marketPlaceDetailTask.Show();
            // Dropping the cached license makes the next IsTrial read build a new
            // LicenseInformation, so the trial state is read again after the purchase page.
            _license = null;

            if (!IsTrial)
            {
                AnalyticsHelper.Instance.Track("General", "Buying");
            }
        }

        /// <summary>
        /// Address of the changelog file; settable so a caller can point it elsewhere
        /// </summary>
        public static string ChangelogUrl { get; set; } = "http://changelog.example/wp7/photoeditor/changelog.xml";

        public static void DownloadChangelog(Action<Changelog> action)
        {
            WebClient client = new WebClient();

            client.OpenReadCompleted += (sender, args) =>
            {
                // The action runs only on success. On error or cancel it is never called.
                if (!args.Cancelled && args.Error == null)
                {
                    action(Changelog.Load(args.Result));
                }
            };

            client.OpenReadAsync(new Uri(ChangelogUrl, UriKind.Absolute));
        }

        #endregion

        #region Properties



        private WriteableBitmap _bitmap;
        public WriteableBitmap Bitmap
        {
            get
            {
                return _bitmap;
            }
            set
            {
                // The old bitmap is released only when it is replaced by a value it does not
                // equal. Setting null also releases it.
                if (_bitmap != null && !_bitmap.Equals(value))
                {
                    GCHelper.Collect(_bitmap);
                }
                _bitmap = value;
            }
        }

        private byte[] _bitmapStreamBytes;
        /// <summary>
        /// Holds the contents of the current bitmap in stream byte[]
        /// We use this in case that the user modifies a photo in another
        /// way than cropping (e.g. by resizing, in which case we use
        /// a new instance of the writable bitmap variable and we lost 
        /// information about the EXIF or dates etc.
        /// </summary>
        public byte[] BitmapStreamBytes
        {
            get
            {
                return _bitmapStreamBytes;
            }
            set
            {
                // Array Equals compares references, so assigning the same array again leaves it
                // alone.
                if (_bitmapStreamBytes != null && !_bitmapStreamBytes.Equals(value))
                {
                    GCHelper.Collect(_bitmapStreamBytes);
                }
                _bitmapStreamBytes = value;
            }
        }

        /// <summary>
        /// Composes the file name based on USER's settings.
        /// </summary>
        /// <returns>A string with the last part of the file</returns>
        public string ComposeFileName()
        {
            string filePrefix = string.Empty;

            // An invalid prefix is replaced and also saved back into the settings.
            if (!FileHelper.IsValidFilename(AppSettings.Current.FileNamePrefix))
                AppSettings.Current.FileNamePrefix = "Cydemex";

            // An empty prefix gets no underscore, so the name starts with the timestamp.
            if (!AppSettings.Current.FileNamePrefix.Equals(string.Empty))
                filePrefix = AppSettings.Current.FileNamePrefix + "_";

            // The prefix "Cydemex" gives "Cydemex_" + yyyy-MM-dd_HH-mm-ss + ".jpg". Two calls
            // within the same second return the same name.
            filePrefix = string.Format("{0}{1:yyyy-MM-dd_HH-mm-ss}.jpg", filePrefix, DateTime.Now);
            return filePrefix;
        }

        public string PhotoFileName { get; set; }

        public ExifFile ExifData { get; set; }
        public Collection<TransformationPivot> TransformationPivots { get; set; }

        public MainPage MainPage { get; set; }

        private bool _bitmapModified;

        public bool BitmapModified
        {
            get
            {
                return this._bitmapModified;
            }
            set
            {
                bool oldValue = this._bitmapModified;
                this._bitmapModified = value;
                // The event is raised only on a real change, not when the same value is set again.
                if (oldValue != value)
                {
                    this.OnBitmapModifiedPropertyChanged(oldValue, value);
                }
            }
        }

        public HistorySteps UserHistorySteps { get; set; }

        #endregion

        #region Licensing

        public bool IsTrial
        {
            get
            {
                // The LicenseInformation is created on first read and reused until Buy clears it.
                if (_license == null)
                {
                    _license = new LicenseInformation();
                }

                return _license.IsTrial();
            }
        }


        #endregion
    }

    /// <summary>
    /// Builds the edit history as one string. Numbers start at 1 and count only AddLine calls.
    /// </summary>
    public class HistorySteps
    {
        public HistorySteps()
        {
            _steps = string.Empty;
            _stepCounter = 0;
        }
        private string _steps;
        private int _stepCounter;

        public void AddLine(string step)
        {
            _stepCounter++;
            // The counter is padded to three characters, so step 7 appends "\n  7. Crop". Past 999
            // the number just grows wider.
            _steps += string.Format("\n{0}. {1}", _stepCounter.ToString().PadLeft(3), step);
        }
        public void Add(string step)
        {
            // Adds to the current numbered line without a new number, e.g. "\n  7. Crop > Rotate".
            _steps += string.Format(" > {0}", step);
        }

        public override string ToString()
        {
            return _steps;
        }
    }
}
