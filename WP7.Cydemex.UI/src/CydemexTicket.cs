using System;
using Microsoft.Phone.Info;
using WP7.Cydemex.Utils;

namespace WP7.Cydemex.UI
{
    /// <summary>
    /// The facts a feedback e-mail carries so a report can be followed up: version, licence, device
    /// and the user's steps.
    /// </summary>
    public static class CydemexTicket
    {
        public static string Generate()
        {
            return string.Format(
                "Version: {0}\nLicense: {1}\nDevice: {2}\nMemory: {3} MB\nDate: {4:yyyy-MM-dd HH:mm}\nSteps:{5}",
                Client.GetVersion(),
                CydemexApplication.Instance.IsTrial ? "trial" : "full",
                DeviceInformation.DeviceType,
                DeviceStatus.DeviceTotalMemory / (1024 * 1024),
                DateTime.Now,
                CydemexApplication.Instance.UserHistorySteps);
        }
    }
}
