// Stand-in of the phone's location service: a watcher reports the position the host gives.
namespace System.Device.Location
{
    public enum GeoPositionPermission
    {
        Unknown,
        Granted,
        Denied
    }

    public enum GeoPositionStatus
    {
        Ready,
        Initializing,
        NoData,
        Disabled
    }

    public class GeoCoordinate : IEquatable<GeoCoordinate>
    {
        public static readonly GeoCoordinate Unknown = new GeoCoordinate();

        public GeoCoordinate()
        {
            Latitude = double.NaN;
            Longitude = double.NaN;
        }

        public GeoCoordinate(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        private double _latitude;
        private double _longitude;

        /// <summary>
        /// -90..90, as on the phone: a value outside throws ArgumentOutOfRangeException.
        /// </summary>
        public double Latitude
        {
            get { return _latitude; }
            set { _latitude = InRange(value, 90, "Latitude"); }
        }

        /// <summary>
        /// -180..180, as on the phone: a value outside throws ArgumentOutOfRangeException.
        /// </summary>
        public double Longitude
        {
            get { return _longitude; }
            set { _longitude = InRange(value, 180, "Longitude"); }
        }

        private static double InRange(double value, double limit, string name)
        {
            if (value < -limit || value > limit)
            {
                throw new ArgumentOutOfRangeException(name);
            }

            return value;
        }

        public bool IsUnknown
        {
            get { return double.IsNaN(Latitude) || double.IsNaN(Longitude); }
        }

        public bool Equals(GeoCoordinate other)
        {
            return other != null && Latitude.Equals(other.Latitude) && Longitude.Equals(other.Longitude);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as GeoCoordinate);
        }

        public override int GetHashCode()
        {
            return Latitude.GetHashCode() ^ Longitude.GetHashCode();
        }

        public override string ToString()
        {
            return IsUnknown ? "Unknown" : string.Format(Globalization.CultureInfo.InvariantCulture, "{0}, {1}", Latitude, Longitude);
        }
    }

    public class GeoPosition<T>
    {
        public GeoPosition(DateTimeOffset timestamp, T position)
        {
            Timestamp = timestamp;
            Location = position;
        }

        public DateTimeOffset Timestamp { get; set; }

        public T Location { get; set; }
    }

    public class GeoPositionChangedEventArgs<T> : EventArgs
    {
        public GeoPositionChangedEventArgs(GeoPosition<T> position)
        {
            Position = position;
        }

        public GeoPosition<T> Position { get; private set; }
    }

    /// <summary>
    /// Start reports the host's location (HostLocation) when there is one; without one there is no data.
    /// </summary>
    public class GeoCoordinateWatcher : IDisposable
    {
        public static GeoCoordinate HostLocation { get; set; }

        public GeoCoordinateWatcher()
        {
            Position = new GeoPosition<GeoCoordinate>(DateTimeOffset.MinValue, GeoCoordinate.Unknown);
            Status = GeoPositionStatus.Disabled;
        }

        public GeoPositionPermission Permission
        {
            // Always Granted here, while the phone reports the user's actual location setting,
            // which can be Denied.
            get { return GeoPositionPermission.Granted; }
        }

        public GeoPositionStatus Status { get; private set; }

        public GeoPosition<GeoCoordinate> Position { get; private set; }

        public event EventHandler<GeoPositionChangedEventArgs<GeoCoordinate>> PositionChanged;

        /// <summary>
        /// Status goes straight to Ready or NoData, and PositionChanged fires once, inside Start.
        /// The phone's watcher goes through Initializing, raises StatusChanged, and reports
        /// positions asynchronously.
        /// </summary>
        public void Start()
        {
            if (HostLocation == null)
            {
                Status = GeoPositionStatus.NoData;
                return;
            }

            Status = GeoPositionStatus.Ready;
            Position = new GeoPosition<GeoCoordinate>(DateTimeOffset.Now, HostLocation);

            if (PositionChanged != null)
            {
                PositionChanged(this, new GeoPositionChangedEventArgs<GeoCoordinate>(Position));
            }
        }

        public void Stop()
        {
            Status = GeoPositionStatus.Disabled;
        }

        public void Dispose()
        {
            Stop();
        }
    }
}
