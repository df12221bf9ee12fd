// Stand-in for Android.Gms.Analytics GoogleAnalytics and Tracker (Xamarin.GooglePlayServices.Analytics).
// Nothing is sent: every hit a tracker sends is kept in the static list SentHits.
using System.Collections.Generic;
using Android.Content;

namespace Android.Gms.Analytics
{
    public sealed partial class GoogleAnalytics : Java.Lang.Object
    {
        private static readonly GoogleAnalytics Instance = new GoogleAnalytics();
        private static readonly List<IDictionary<string, string>> Hits = new List<IDictionary<string, string>>();

        private GoogleAnalytics() { }

        /// <summary>
        /// The context is ignored here, while Android builds its singleton from the first context
        /// given.
        /// </summary>
        public static GoogleAnalytics GetInstance(Context context) => Instance;

        // Every hit sent so far, oldest first (a copy).
        public static IList<IDictionary<string, string>> SentHits
        {
            get
            {
                lock (Hits)
                {
                    return Hits.ToArray();
                }
            }
        }

        public Tracker NewTracker(string trackingId) => new Tracker(trackingId);

        internal static void Record(IDictionary<string, string> hit)
        {
            lock (Hits)
            {
                Hits.Add(hit);
            }
        }
    }

    public sealed partial class Tracker : Java.Lang.Object
    {
        private readonly Dictionary<string, string> parameters = new Dictionary<string, string>();

        internal Tracker(string trackingId)
        {
            parameters["&tid"] = trackingId;
        }

        public void Set(string key, string value)
        {
            lock (parameters)
            {
                if (value == null)
                {
                    parameters.Remove(key);
                }
                else
                {
                    parameters[key] = value;
                }
            }
        }

        public void SetScreenName(string screenName) => Set("&cd", screenName);

        // The hit carries the tracker's own values (tracking id, user id, screen) under its own.
        public void Send(IDictionary<string, string> hit)
        {
            Dictionary<string, string> sent;
            lock (parameters)
            {
                sent = new Dictionary<string, string>(parameters);
            }
            if (hit != null)
            {
                foreach (var pair in hit)
                {
                    sent[pair.Key] = pair.Value;
                }
            }
            GoogleAnalytics.Record(sent);
        }
    }
}
