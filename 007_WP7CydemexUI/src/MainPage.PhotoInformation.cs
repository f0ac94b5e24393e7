using System.Device.Location;
using WP7.Cydemex.UI.Controls;

namespace WP7.Cydemex.UI
{
    /// <summary>
    /// The photo information screen and, from it, the map of where the photo was taken.
    /// </summary>
    public partial class MainPage
    {
        private void NavigateToPhotoInformation()
        {
            if (CydemexApplication.Instance.Bitmap != null)
            {
                ShowScreen(new PhotoInformation(), "PhotoInformation");
            }
        }

        public void NavigateToMaps(GeoCoordinate coordinate, bool loadPushpin)
        {
            var map = new PhotoGpsMap { Center = coordinate };

            if (loadPushpin)
            {
                map.Pushpins.Add(new PushpinModel { Location = coordinate });
            }

            ShowScreen(map, "Maps");
        }
    }
}
