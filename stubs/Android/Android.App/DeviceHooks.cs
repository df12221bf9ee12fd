// Stand-in for the Android system side of activities and dialogs (ActivityManager / WindowManager):
// requests the console host carries out. Requests made before a host is set wait in the lists.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.OS;

namespace Android.App
{
    public static partial class DeviceHooks
    {
        public sealed class StartRequest
        {
            public StartRequest(Context from, Intent intent, int requestCode)
            {
                From = from;
                Intent = intent;
                RequestCode = requestCode;
            }

            public Context From { get; }
            public Intent Intent { get; }
            public int RequestCode { get; }
        }

        private static readonly List<StartRequest> WaitingStarts = new List<StartRequest>();
        private static readonly List<Activity> WaitingFinishes = new List<Activity>();
        private static readonly List<Dialog> ShownDialogs = new List<Dialog>();

        // Starts the activity the intent names (request code -1 for StartActivity).
        public static Action<Context, Intent, int> StartActivity;

        // Takes a finishing activity off the screen (and delivers its result to the caller).
        public static Action<Activity> FinishActivity;

        public static IReadOnlyList<Dialog> Dialogs
        {
            get
            {
                lock (ShownDialogs)
                {
                    return ShownDialogs.ToArray();
                }
            }
        }

        // Requests made while no host was set; taking them empties the list.
        public static IReadOnlyList<StartRequest> TakeWaitingStarts()
        {
            lock (WaitingStarts)
            {
                StartRequest[] taken = WaitingStarts.ToArray();
                WaitingStarts.Clear();
                return taken;
            }
        }

        public static IReadOnlyList<Activity> TakeWaitingFinishes()
        {
            lock (WaitingFinishes)
            {
                Activity[] taken = WaitingFinishes.ToArray();
                WaitingFinishes.Clear();
                return taken;
            }
        }

        // As on Android, the start happens on the UI thread after the caller's code returns.
        internal static void RequestStartActivity(Context from, Intent intent, int requestCode)
        {
            if (intent == null)
            {
                throw new ArgumentNullException(nameof(intent));
            }
            UiQueue.Post(() =>
            {
                Action<Context, Intent, int> hook = StartActivity;
                if (hook != null)
                {
                    hook(from, intent, requestCode);
                    return;
                }
                lock (WaitingStarts)
                {
                    WaitingStarts.Add(new StartRequest(from, intent, requestCode));
                }
            });
        }

        internal static void RequestFinish(Activity activity)
        {
            UiQueue.Post(() =>
            {
                Action<Activity> hook = FinishActivity;
                if (hook != null)
                {
                    hook(activity);
                    return;
                }
                lock (WaitingFinishes)
                {
                    WaitingFinishes.Add(activity);
                }
            });
        }

        internal static void DialogShown(Dialog dialog)
        {
            lock (ShownDialogs)
            {
                ShownDialogs.Remove(dialog);
                ShownDialogs.Add(dialog);
            }
        }

        internal static void DialogDismissed(Dialog dialog)
        {
            lock (ShownDialogs)
            {
                ShownDialogs.Remove(dialog);
            }
        }

        // Forgets everything (a new run of the host).
        public static void Reset()
        {
            lock (WaitingStarts)
            {
                WaitingStarts.Clear();
            }
            lock (WaitingFinishes)
            {
                WaitingFinishes.Clear();
            }
            lock (ShownDialogs)
            {
                ShownDialogs.Clear();
            }
        }
    }
}
