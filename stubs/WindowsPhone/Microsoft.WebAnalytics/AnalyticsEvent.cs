// Stand-in of the Microsoft.WebAnalytics framework: events are not sent anywhere; the exported "Log" records each one.
using System.Collections.Generic;
using System.ComponentModel.Composition;

namespace Microsoft.WebAnalytics
{
    public class AnalyticsEvent
    {
        public string Category { get; set; }

        public string Name { get; set; }

        public string ObjectName { get; set; }

        public int? Value { get; set; }
    }

    public class AnalyticsLog
    {
        private static readonly List<AnalyticsEvent> Logged = new List<AnalyticsEvent>();

        /// <summary>
        /// Every event logged so far.
        /// </summary>
        public static IList<AnalyticsEvent> Events
        {
            get { return Logged; }
        }

        [Export("Log")]
        public Action<AnalyticsEvent> Log
        {
            get { return e => Logged.Add(e); }
        }
    }
}

namespace Microsoft.WebAnalytics.Behaviors
{
    /// <summary>
    /// The default behaviour the analytics service looks its catalog up by.
    /// </summary>
    public class TrackAction
    {
    }
}
