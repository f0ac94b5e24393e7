// Stand-in of the map control's platform location: a latitude and longitude as Bing's services send them.
using System.Device.Location;
using System.Runtime.Serialization;

namespace Microsoft.Phone.Controls.Maps.Platform
{
    [DataContract(Name = "Location", Namespace = "http://dev.virtualearth.net/webservices/v1/common")]
    public class Location
    {
        [DataMember]
        public double Latitude { get; set; }

        [DataMember]
        public double Longitude { get; set; }

        [DataMember]
        public double Altitude { get; set; }

        public static implicit operator GeoCoordinate(Location location)
        {
            return location == null ? null : new GeoCoordinate(location.Latitude, location.Longitude);
        }
    }
}
