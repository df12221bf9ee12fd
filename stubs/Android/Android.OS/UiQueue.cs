// Stand-in for the Android main thread's message queue (Mono.Android): Handler, Looper and
// Activity.RunOnUiThread post here; the host pumps it with RunPending.
using System;
using System.Collections.Generic;
using System.Threading;

namespace Android.OS
{
    public static partial class UiQueue
    {
        private sealed class Work
        {
            public long Sequence;
            public DateTime Due;
            public Action Action;
            public object Token;
        }

        private static readonly object Gate = new object();
        private static readonly List<Work> Pending = new List<Work>();
        private static long sequence;
        private static int uiThreadId;

        // The thread that runs the queued work: the first thread to pump, unless set before.
        public static int UiThreadId
        {
            get => uiThreadId;
            set => uiThreadId = value;
        }

        /// <summary>
        /// Before any pump or set, every thread counts as the UI thread; Android has one main
        /// thread from the start.
        /// </summary>
        public static bool IsUiThread => uiThreadId == 0 || uiThreadId == System.Environment.CurrentManagedThreadId;

        public static int PendingCount
        {
            get
            {
                lock (Gate)
                {
                    return Pending.Count;
                }
            }
        }

        // The time until the next queued work is due (zero when some is due now, null when the queue is empty).
        public static TimeSpan? NextDue
        {
            get
            {
                lock (Gate)
                {
                    if (Pending.Count == 0)
                    {
                        return null;
                    }
                    DateTime first = DateTime.MaxValue;
                    foreach (Work work in Pending)
                    {
                        if (work.Due < first)
                        {
                            first = work.Due;
                        }
                    }
                    TimeSpan wait = first - DateTime.UtcNow;
                    return wait < TimeSpan.Zero ? TimeSpan.Zero : wait;
                }
            }
        }

        public static void Post(Action action) => PostDelayed(action, 0, null);

        public static void PostDelayed(Action action, long delayMillis) => PostDelayed(action, delayMillis, null);

        public static void PostDelayed(Action action, long delayMillis, object token)
        {
            if (action == null)
            {
                return;
            }
            lock (Gate)
            {
                Pending.Add(new Work
                {
                    Sequence = ++sequence,
                    Due = DateTime.UtcNow.AddMilliseconds(Math.Max(0, delayMillis)),
                    Action = action,
                    Token = token
                });
            }
        }

        // Removes queued work posted with the token (all of it when the action is null).
        public static void Remove(object token, Action action)
        {
            lock (Gate)
            {
                Pending.RemoveAll(w => (token == null || ReferenceEquals(w.Token, token)) && (action == null || w.Action == action));
            }
        }

        // Runs, on the calling thread, the queued work that is due (in order); work it queues
        // that is due at once runs too. Returns how many were run.
        public static int RunPending()
        {
            if (uiThreadId == 0)
            {
                uiThreadId = System.Environment.CurrentManagedThreadId;
            }
            int count = 0;
            while (true)
            {
                Work next = null;
                lock (Gate)
                {
                    DateTime now = DateTime.UtcNow;
                    foreach (Work work in Pending)
                    {
                        if (work.Due <= now && (next == null || work.Due < next.Due || (work.Due == next.Due && work.Sequence < next.Sequence)))
                        {
                            next = work;
                        }
                    }
                    if (next == null)
                    {
                        return count;
                    }
                    Pending.Remove(next);
                }
                next.Action();
                count++;
            }
        }

        // Drops all queued work (a new run of the host).
        public static void Clear()
        {
            lock (Gate)
            {
                Pending.Clear();
            }
        }
    }
}
