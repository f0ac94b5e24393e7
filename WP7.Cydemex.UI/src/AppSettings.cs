/*
 * Holds the user's preferences as one shared object that is read from and written to an isolated
 * storage file named "settings" with DataContractSerializer. Current loads the object on first
 * access and returns the same instance afterwards, and changes reach storage only when Save is
 * called. Each property raises PropertyChanged only when its value actually changes, so bound
 * views refresh without redundant notifications. Reset restores every field to the constants
 * declared at the top.
 */
namespace WP7.Cydemex.UI
{
    using System.ComponentModel;
    using System.IO.IsolatedStorage;
    using System.Runtime.Serialization;

    [DataContract]
    public class AppSettings : INotifyPropertyChanged
    {
        /// <summary>
        /// Reset copies these into the fields, so they apply to new settings and after a reset, not
        /// to members read back from the file.
        /// </summary>
        private const bool DefaultRunUnderLockedScreen = true;
        private const int DefaultJpegQuality = 100;
        private const bool DefaultOptimizeBitmap = true;
        private const bool DefaultPersistExifData = true;
        private const string DefaultArtistName = "";
        private const string DefaultFileNamePrefix = "Cydemex";
        private const bool DefaultConfigurationPanelOnTop = false;
        private const bool DefaultEnableGps = false;
        private const ActionAfterSave DefaultActionAfterSave = ActionAfterSave.NotDefined;

        /// <summary>
        /// Cached instance behind Current; null until the first access.
        /// </summary>
        private static AppSettings _settings;

        private bool _runUnderLockedScreen;
        private int _jpegQuality;
        private bool _optimizeBitmap;
        private bool _persistExifData;
        private string _artistName;
        private string _fileNamePrefix;
        private bool _configurationPanelOnTop;
        private bool _enableGps;
        private ActionAfterSave _actionAfterSave;
        private Watermark _watermark;

        public static AppSettings Current
        {
            get
            {
                if (_settings == null)
                {
                    _settings = Load();
                }
                return _settings;
            }
        }

        /// <summary>
        /// Starts from defaults, so a missing file yields a default object without writing
        /// anything. Any exception in this block replaces the result with fresh defaults and saves
        /// them, overwriting the unreadable file so the next start reads a valid one.
        /// </summary>
        private static AppSettings Load()
        {
            AppSettings settings = new AppSettings();
            try
            {
                using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    if (store.FileExists("settings"))
                    {
                        using (IsolatedStorageFileStream stream = store.OpenFile("settings", System.IO.FileMode.Open, System.IO.FileAccess.Read))
                        {
                            var serializer = new DataContractSerializer(typeof(AppSettings));
                            // DataContractSerializer builds the object without running the
                            // constructor, so Reset does not run for it; a member absent from the
                            // file keeps its type's default, such as false, 0 or null.
                            settings = (AppSettings)serializer.ReadObject(stream);
                        }
                    }
                    return settings;
                }
            }
            catch
            {
                settings = new AppSettings();
                settings.Save();
            }

            return settings;
        }

        /// <summary>
        /// Private so instances come only from Load; Reset supplies the initial values.
        /// </summary>
        private AppSettings()
        {
            this.Reset();
        }

        /// <summary>
        /// FileMode.Create truncates any existing file, so the stored copy reflects exactly the
        /// current values. Exceptions from storage or serialization propagate to the caller.
        /// </summary>
        public void Save()
        {
            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                using (IsolatedStorageFileStream stream = store.OpenFile("settings", System.IO.FileMode.Create, System.IO.FileAccess.Write))
                {
                    var serializer = new DataContractSerializer(typeof(AppSettings));
                    serializer.WriteObject(stream, this);
                }
            }
        }

        /// <summary>
        /// Writes the backing fields directly, so no PropertyChanged events are raised and bound
        /// views won't see the reset until they reread the properties; the watermark gets a new
        /// instance rather than being cleared.
        /// </summary>
        public void Reset()
        {
            this._runUnderLockedScreen = DefaultRunUnderLockedScreen;
            this._jpegQuality = DefaultJpegQuality;
            this._optimizeBitmap = DefaultOptimizeBitmap;
            this._persistExifData = DefaultPersistExifData;
            this._artistName = DefaultArtistName;
            this._fileNamePrefix = DefaultFileNamePrefix;
            this._configurationPanelOnTop = DefaultConfigurationPanelOnTop;
            this._enableGps = DefaultEnableGps;
            this._actionAfterSave = DefaultActionAfterSave;
            this._watermark = new Watermark();
        }

        /// <summary>
        /// Every property below follows the same pattern: compare with the stored value, assign,
        /// then notify with the property's name.
        /// </summary>
        [DataMember]
        public bool RunUnderLockedScreen
        {
            get { return this._runUnderLockedScreen; }
            set
            {
                if (this._runUnderLockedScreen != value)
                {
                    this._runUnderLockedScreen = value;
                    this.OnPropertyChanged("RunUnderLockedScreen");
                }
            }
        }

        [DataMember]
        public int JpegQuality
        {
            get { return this._jpegQuality; }
            set
            {
                if (this._jpegQuality != value)
                {
                    this._jpegQuality = value;
                    this.OnPropertyChanged("JpegQuality");
                }
            }
        }

        [DataMember]
        public bool OptimizeBitmap
        {
            get { return this._optimizeBitmap; }
            set
            {
                if (this._optimizeBitmap != value)
                {
                    this._optimizeBitmap = value;
                    this.OnPropertyChanged("OptimizeBitmap");
                }
            }
        }

        [DataMember]
        public bool PersistExifData
        {
            get { return this._persistExifData; }
            set
            {
                if (this._persistExifData != value)
                {
                    this._persistExifData = value;
                    this.OnPropertyChanged("PersistExifData");
                }
            }
        }

        [DataMember]
        public string ArtistName
        {
            // Returns the empty default when the stored name is null, for example after loading a
            // file that lacks this member.
            get { return this._artistName ?? DefaultArtistName; }
            set
            {
                // String inequality compares values, so assigning an equal string raises no event.
                if (this._artistName != value)
                {
                    this._artistName = value;
                    this.OnPropertyChanged("ArtistName");
                }
            }
        }

        [DataMember]
        public string FileNamePrefix
        {
            // Falls back to "Cydemex" when the stored prefix is null. An empty string is returned
            // as is.
            get { return this._fileNamePrefix ?? DefaultFileNamePrefix; }
            set
            {
                if (this._fileNamePrefix != value)
                {
                    this._fileNamePrefix = value;
                    this.OnPropertyChanged("FileNamePrefix");
                }
            }
        }

        [DataMember]
        public bool ConfigurationPanelOnTop
        {
            get { return this._configurationPanelOnTop; }
            set
            {
                if (this._configurationPanelOnTop != value)
                {
                    this._configurationPanelOnTop = value;
                    this.OnPropertyChanged("ConfigurationPanelOnTop");
                }
            }
        }

        [DataMember]
        public bool EnableGps
        {
            get { return this._enableGps; }
            set
            {
                if (this._enableGps != value)
                {
                    this._enableGps = value;
                    this.OnPropertyChanged("EnableGps");
                }
            }
        }

        [DataMember]
        public ActionAfterSave ActionAfterSave
        {
            get { return this._actionAfterSave; }
            set
            {
                if (this._actionAfterSave != value)
                {
                    this._actionAfterSave = value;
                    this.OnPropertyChanged("ActionAfterSave");
                }
            }
        }

        [DataMember]
        public Watermark Watermark
        {
            get { return this._watermark; }
            set
            {
                // Compared by reference, so assigning a different Watermark object with equal
                // content still raises PropertyChanged, while changes made inside the current
                // instance do not raise it here.
                if (!ReferenceEquals(this._watermark, value))
                {
                    this._watermark = value;
                    this.OnPropertyChanged("Watermark");
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises the event with the given name, which must match the property name exactly for
        /// bindings to pick it up.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
