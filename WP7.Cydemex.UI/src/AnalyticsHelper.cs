/*
 * Sends analytics events through an action imported under the contract name "Log", reached via one
 * lazily created instance. Each Track overload builds an AnalyticsEvent from its arguments and
 * passes it to that action only on a physical device, discarding any exception.
 */
namespace WP7.Cydemex.UI
{
    using System;
    using System.ComponentModel.Composition;
    using Microsoft.Devices;
    using Microsoft.WebAnalytics;
    using WP7.Cydemex.Utils;

    public class AnalyticsHelper
    {
        private static AnalyticsHelper _instance = null;
        /// <summary>
        /// Composition fills the Log property here, so the instance handed out by Instance has had
        /// its imports requested before first use.
        /// </summary>
        private AnalyticsHelper()
        {
            CompositionInitializer.SatisfyImports(this);
        }

        public static AnalyticsHelper Instance
        {
            get { return AnalyticsHelper._instance ?? (AnalyticsHelper._instance = new AnalyticsHelper()); }
        }

        [Import("Log")]
        public Action<AnalyticsEvent> Log { get; set; }

        public void Track(string category, string action)
        {
            try
            {
                // The emulator reports a different device type, so events raised there are never
                // logged; the empty catch keeps analytics failures, including an unset Log, from
                // reaching the caller.
                if (DeviceInformation.DeviceType == DeviceType.Device)
                {
                    this.Log(new AnalyticsEvent { Category = category, Name = action });
                }
            }
            catch (Exception)
            {
            }
        }

        public void Track(string category, string action, string label)
        {
            try
            {
                if (DeviceInformation.DeviceType == DeviceType.Device)
                {
                    this.Log(new AnalyticsEvent { Category = category, Name = action, ObjectName = label });
                }
            }
            catch (Exception)
            {
            }
        }

        public void Track(string category, string action, string label, int value)
        {
            try
            {
                if (DeviceInformation.DeviceType == DeviceType.Device)
                {
                    this.Log(new AnalyticsEvent { Category = category, Name = action, ObjectName = label, Value = value });
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
