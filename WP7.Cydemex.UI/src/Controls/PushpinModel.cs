/*
 * Model for one map pushpin, holding a location, an icon URI and a type name; Clone copies the
 * icon and type name onto a new location.
 */
using System;
using Microsoft.Phone.Controls.Maps;
using System.Device.Location;

namespace WP7.Cydemex.UI.Controls
{
    public class PushpinModel
    {
        #region Properties Definition

        public GeoCoordinate Location { get; set; }

        public Uri Icon { get; set; }

        public string TypeName { get; set; }

        #endregion

        #region Clone Members

        public PushpinModel Clone(GeoCoordinate location)
        {
            var clone = new PushpinModel();
            clone.Location = location;
            clone.TypeName = this.TypeName;
            clone.Icon = this.Icon;
            return clone;
        }

        #endregion
    }
}
