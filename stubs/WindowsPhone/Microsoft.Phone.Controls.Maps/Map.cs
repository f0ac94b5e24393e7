// Stand-in of the phone's Bing map control: it keeps its centre, zoom and mode and maps viewport points to locations; no tiles are drawn.
using System.Collections;
using System.Collections.Generic;
using System.Device.Location;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Controls;

namespace Microsoft.Phone.Controls.Maps
{
    public abstract class CredentialsProvider
    {
    }

    public class ApplicationIdCredentialsProvider : CredentialsProvider
    {
        public ApplicationIdCredentialsProvider(string applicationId)
        {
            ApplicationId = applicationId;
        }

        public string ApplicationId { get; set; }
    }

    /// <summary>
    /// The key a Bing service request carries (sent within the request).
    /// </summary>
    [DataContract(Name = "Credentials", Namespace = "http://dev.virtualearth.net/webservices/v1/common")]
    public class Credentials
    {
        [DataMember]
        public string ApplicationId { get; set; }

        [DataMember]
        public string Token { get; set; }
    }

    public abstract class MapMode
    {
    }

    public class RoadMode : MapMode
    {
    }

    public class AerialMode : MapMode
    {
        public AerialMode()
        {
        }

        public AerialMode(bool labels)
        {
            ShouldDisplayLabels = labels;
        }

        public bool ShouldDisplayLabels { get; set; }
    }

    public partial class Map : Control, IHasLogicalChildren
    {
        private const double TileSize = 256;

        public Map()
        {
            Children = new UIElementCollection(this);
            Center = new GeoCoordinate(0, 0);
            ZoomLevel = 1;
            Mode = new RoadMode();
        }

        public UIElementCollection Children { get; private set; }

        public CredentialsProvider CredentialsProvider { get; set; }

        public GeoCoordinate Center { get; set; }

        public double ZoomLevel { get; set; }

        public MapMode Mode { get; set; }

        public IEnumerable<DependencyObject> LogicalChildren
        {
            get { return Children.Cast<DependencyObject>(); }
        }

        /// <summary>
        /// Web Mercator on 256-pixel tiles: the centre sits in the middle of the viewport, and a
        /// point above the top or below the bottom of the world has no location.
        /// </summary>
        public bool TryViewportPointToLocation(Point viewportPoint, out GeoCoordinate location)
        {
            double size = TileSize * Math.Pow(2, ZoomLevel);
            double sinLatitude = Math.Sin(Center.Latitude * Math.PI / 180);
            double x = (Center.Longitude + 180) / 360 * size + viewportPoint.X - ActualWidth / 2;
            double y = (0.5 - Math.Log((1 + sinLatitude) / (1 - sinLatitude)) / (4 * Math.PI)) * size + viewportPoint.Y - ActualHeight / 2;

            location = null;
            if (y < 0 || y > size)
            {
                return false;
            }

            double longitude = (x / size - Math.Floor(x / size)) * 360 - 180;
            double latitude = 90 - 360 * Math.Atan(Math.Exp((y / size - 0.5) * 2 * Math.PI)) / Math.PI;
            location = new GeoCoordinate(latitude, longitude);
            return true;
        }
    }

    public partial class Pushpin : ContentControl
    {
        public GeoCoordinate Location { get; set; }
    }

    /// <summary>
    /// Holds its items and the template they would be shown with; the stand-in makes no elements of them.
    /// </summary>
    public partial class MapItemsControl : Control
    {
        public IEnumerable ItemsSource { get; set; }

        public DataTemplate ItemTemplate { get; set; }
    }
}
