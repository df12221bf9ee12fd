// Stand-in for Firebase.Analytics.FirebaseAnalytics (Xamarin.Firebase.Analytics).
// Nothing is sent: logged events are kept in the static list LoggedEvents.
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.OS;

namespace Firebase.Analytics
{
    public sealed partial class FirebaseAnalytics : Java.Lang.Object
    {
        private static readonly FirebaseAnalytics Instance = new FirebaseAnalytics();
        private static readonly List<LoggedEvent> Events = new List<LoggedEvent>();

        private FirebaseAnalytics() { }

        public static FirebaseAnalytics GetInstance(Context context) => Instance;

        // Every event logged so far, oldest first (a copy).
        public static IList<LoggedEvent> LoggedEvents
        {
            get
            {
                lock (Events)
                {
                    return Events.ToArray();
                }
            }
        }

        public string UserId { get; private set; }
        public string CurrentScreen { get; private set; }

        public void SetUserId(string id) { UserId = id; }

        public void SetCurrentScreen(Activity activity, string screenName, string screenClassOverride)
        {
            CurrentScreen = screenName;
        }

        /// <summary>
        /// Event names and parameters are stored without any check, while Firebase Analytics drops
        /// events whose name is too long, reserved, or not made of letters, digits and underscores.
        /// </summary>
        public void LogEvent(string name, Bundle parameters)
        {
            lock (Events)
            {
                Events.Add(new LoggedEvent(name, parameters == null ? null : new Bundle(parameters), UserId, CurrentScreen));
            }
        }

        public sealed partial class LoggedEvent
        {
            public LoggedEvent(string name, Bundle parameters, string userId, string screen)
            {
                Name = name;
                Parameters = parameters;
                UserId = userId;
                Screen = screen;
            }

            public string Name { get; }
            public Bundle Parameters { get; }
            public string UserId { get; }
            public string Screen { get; }
        }

        public static partial class Event
        {
            public const string ViewItem = "view_item";
        }

        public static partial class Param
        {
            public const string ItemName = "item_name";
        }
    }
}
