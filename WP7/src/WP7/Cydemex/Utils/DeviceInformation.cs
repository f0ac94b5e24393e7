using System.Windows;
using System.Windows.Media;
using Microsoft.Devices;
using Microsoft.Phone.Info;

namespace WP7.Cydemex.Utils
{
    /// <summary>
    /// What the app asks of the phone it runs on.
    /// </summary>
    public static class DeviceInformation
    {
        /// <summary>
        /// Phones with 256 MB or less get the lighter settings.
        /// </summary>
        private const long LimitedMemory = 256L * 1024 * 1024;

        public static DeviceType DeviceType
        {
            get { return Microsoft.Devices.Environment.DeviceType; }
        }

        public static bool HasMemoryLimitations
        {
            get { return DeviceStatus.DeviceTotalMemory <= LimitedMemory; }
        }

        /// <summary>
        /// The theme's background colour (dark theme: black).
        /// </summary>
        public static Color BackgroundColor
        {
            get
            {
                object color = Application.Current != null ? Application.Current.Resources["PhoneBackgroundColor"] : null;
                return color is Color ? (Color)color : Colors.Black;
            }
        }
    }
}
