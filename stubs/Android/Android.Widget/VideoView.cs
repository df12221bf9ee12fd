// Stand-in for Android.Widget.VideoView and MediaController (Mono.Android): nothing plays; a video is prepared
// (Prepared, with its MediaPlayer as sender) on the UI queue after it is set; a tap on the video shows its controller.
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

        private bool touchShowsController;

        // As Android's attachMediaController: the controller is anchored to the video's parent, and a touch on the
        // video shows or hides it.
        public void SetMediaController(MediaController controller)
        {
            MediaController?.Hide();
            MediaController = controller;
            controller?.SetAnchorView(Parent as View ?? this);
            if (!touchShowsController)
            {
                touchShowsController = true;
                Click += (sender, e) =>
                {
                    if (MediaController == null)
                    {
                        return;
                    }
                    if (MediaController.IsShowing)
                    {
                        MediaController.Hide();
                    }
                    else
                    {
                        MediaController.Show();
                    }
                };
            }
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

        // As Android, anchoring builds the controller's views anew (a subclass adds its own after).
        public virtual void SetAnchorView(View view)
        {
            AnchorView = view;
            RemoveAllViews();
        }

        // Shown over its anchor: here, a child of the anchor while it shows.
        public virtual void Show()
        {
            IsShowing = true;
            if (Parent == null && AnchorView is ViewGroup anchor)
            {
                anchor.AddView(this);
            }
        }

        public virtual void Hide()
        {
            IsShowing = false;
            (Parent as ViewGroup)?.RemoveView(this);
        }
    }
}
