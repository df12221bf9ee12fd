// Stand-in for Android.Media.MediaPlayer (Mono.Android): nothing is heard; playback ends at once and
// Completion arrives through the UI queue, as Android delivers it on the main looper. The host is told
// what plays and when it is done (Reported).
using System;
using Android.Content;

namespace Android.Media
{
    public partial class MediaPlayer : Java.Lang.Object
    {
        private bool released;

        public MediaPlayer() { }

        // What the device's speaker is doing ("playing URI", "done URI"), for the host to show.
        public static Action<string> Reported;

        public event EventHandler Completion;
        public event EventHandler SeekComplete;

        public string DataSource { get; private set; }
        public bool IsPlaying { get; private set; }
        public int CurrentPosition { get; private set; }

        public static MediaPlayer Create(Context context, int resid) => new MediaPlayer { DataSource = "resource:" + resid };

        public static MediaPlayer Create(Context context, Android.Net.Uri uri) => uri == null ? null : new MediaPlayer { DataSource = uri.ToString() };

        public void Start()
        {
            if (released)
            {
                throw new Java.Lang.IllegalStateException("MediaPlayer has been released");
            }
            IsPlaying = true;
            Reported?.Invoke("playing " + DataSource);
            new Android.OS.Handler(Android.OS.Looper.MainLooper).Post(() =>
            {
                if (!IsPlaying || released)
                {
                    return;
                }
                IsPlaying = false;
                Reported?.Invoke("done " + DataSource);
                Completion?.Invoke(this, EventArgs.Empty);
            });
        }

        public void Stop()
        {
            IsPlaying = false;
        }

        public void SeekTo(int msec)
        {
            CurrentPosition = Math.Max(0, msec);
            SeekComplete?.Invoke(this, EventArgs.Empty);
        }

        public void Release()
        {
            IsPlaying = false;
            released = true;
        }
    }
}
