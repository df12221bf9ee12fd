// Stand-in for Android.OS.Handler and Looper (Mono.Android): both post onto the one UI queue.
using System;

namespace Android.OS
{
    public sealed partial class Looper : Java.Lang.Object
    {
        private static readonly Looper Main = new Looper();

        private Looper() { }

        public static Looper MainLooper => Main;
        public static Looper MyLooper() => UiQueue.IsUiThread ? Main : null;
        public static void Prepare() { }
    }

    public partial class Handler : Java.Lang.Object
    {
        public Handler() { }
        public Handler(Looper looper) { Looper = looper; }

        public Looper Looper { get; } = Looper.MainLooper;

        public bool Post(Action action)
        {
            UiQueue.PostDelayed(action, 0, this);
            return true;
        }

        public bool Post(Java.Lang.IRunnable runnable) => Post(runnable.Run);

        public bool PostDelayed(Action action, long delayMillis)
        {
            UiQueue.PostDelayed(action, delayMillis, this);
            return true;
        }

        public bool PostDelayed(Java.Lang.IRunnable runnable, long delayMillis) => PostDelayed(runnable.Run, delayMillis);

        public void RemoveCallbacksAndMessages(Java.Lang.Object token)
        {
            // The token is ignored and every post of this handler is removed. Android does that
            // only for a null token.
            UiQueue.Remove(this, null);
        }

        public void RemoveCallbacks(Action action)
        {
            UiQueue.Remove(this, action);
        }
    }
}
