// Stand-in for Microsoft.AppCenter.Analytics.Analytics (App Center SDK). Nothing is sent: tracked
// events are kept in the static list TrackedEvents.
using System.Collections.Generic;

namespace Microsoft.AppCenter.Analytics
{
    public static partial class Analytics
    {
        private static readonly List<KeyValuePair<string, IDictionary<string, string>>> Events =
            new List<KeyValuePair<string, IDictionary<string, string>>>();

        // Every event tracked so far (name and properties), oldest first (a copy).
        public static IList<KeyValuePair<string, IDictionary<string, string>>> TrackedEvents
        {
            get
            {
                lock (Events)
                {
                    return Events.ToArray();
                }
            }
        }

        public static void TrackEvent(string name, IDictionary<string, string> properties = null)
        {
            var copy = properties == null ? null : new Dictionary<string, string>(properties);
            lock (Events)
            {
                Events.Add(new KeyValuePair<string, IDictionary<string, string>>(name, copy));
            }
        }
    }
}
