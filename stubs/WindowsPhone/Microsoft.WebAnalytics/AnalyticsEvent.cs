// Stand-in of the Microsoft.WebAnalytics framework: events are not sent anywhere; the exported "Log" drops each one.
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
        [Export("Log")]
        public Action<AnalyticsEvent> Log
        {
            get { return e => { }; }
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
