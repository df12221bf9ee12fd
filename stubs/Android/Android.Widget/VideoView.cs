// Stand-in for Android.Widget.VideoView and MediaController (Mono.Android): nothing plays; a video is prepared
// (Prepared, with its MediaPlayer as sender) on the UI queue after it is set.
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    public partial class VideoView : SurfaceView
    {
        public VideoView(Context context) : base(context)
        {
        }

        public VideoView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public VideoView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        protected VideoView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        private Android.Media.MediaPlayer player;

        public event EventHandler Prepared;

        public Android.Net.Uri VideoUri { get; private set; }
        public MediaController MediaController { get; private set; }
        public bool IsPlaying { get; private set; }
        public int CurrentPosition { get; private set; }

        public void SetVideoURI(Android.Net.Uri uri)
        {
            player?.Release();
            VideoUri = uri;
            CurrentPosition = 0;
            Android.Media.MediaPlayer current = player = Android.Media.MediaPlayer.Create(Context, uri);
            if (current == null)
            {
                return;
            }
            Android.OS.UiQueue.Post(() =>
            {
                if (player == current)
                {
                    Prepared?.Invoke(current, EventArgs.Empty);
                }
            });
        }

        public void SetMediaController(MediaController controller)
        {
            MediaController = controller;
        }

        public void Start()
        {
            IsPlaying = VideoUri != null;
        }

        public void Pause()
        {
            IsPlaying = false;
        }

        public void SeekTo(int msec)
        {
            CurrentPosition = msec;
            player?.SeekTo(msec);
        }

        public void StopPlayback()
        {
            IsPlaying = false;
            CurrentPosition = 0;
            player?.Release();
            player = null;
        }
    }

    public partial class MediaController : FrameLayout
    {
        public MediaController(Context context) : base(context)
        {
        }

        public MediaController(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public View AnchorView { get; private set; }
        public bool IsShowing { get; private set; }

        public virtual void SetAnchorView(View view)
        {
            AnchorView = view;
        }

        public virtual void Show()
        {
            IsShowing = true;
        }

        public virtual void Hide()
        {
            IsShowing = false;
        }
    }
}
