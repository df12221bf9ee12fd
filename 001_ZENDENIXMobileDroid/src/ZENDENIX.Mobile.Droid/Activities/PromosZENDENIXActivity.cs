/*
 * Plays one promo video, chosen by the anonymous property mode, with the same controller choice
 * and resume-after-seek behavior as the agent promo screen. It keeps no selection state. The base
 * close and footer handlers are attached only in portrait, even on tablets.
 */
using System;

using Android.App;
using Android.Content;
using Android.Media;
using Android.OS;
using Android.Widget;

using ZENDENIX.Mobile.Shared;
using ZENDENIX.Mobile.Shared.Sdk;

namespace ZENDENIX.Mobile.Droid.Activities
{
    [Activity(Theme = "@style/Theme.ZENDENIX.NoActionBar")]
    public class PromosZENDENIXActivity : PromosActivityBase, IVideoActivity
    {
        private VideoView videoView;
        private MediaController mediaController;
        private Int32 currentPosition = 0;

        public VideoView VideoView => videoView;

        protected override void OnCreate(Bundle bundle)
        {
            analyticsView = "Promos ZENDENIX";
            base.OnCreate(bundle);

            SetContentView(Resource.Layout.PromosZENDENIXActivity);

            videoView = FindViewById<VideoView>(Resource.Id.videoView);
            // Subscribed before Display, which sets the URI and starts playback, so the handler is
            // in place when the player is prepared.
            videoView.Prepared += VideoViewPrepared;

            Display();
            if (ScreenHelper.IsPortrait)
                SetupEvents();
        }

        private void VideoViewPrepared(object sender, EventArgs e)
        {
            (sender as MediaPlayer).SeekComplete += (sender2, e2) =>
            {
                videoView.Start();
            };
        }

        protected override void Display()
        {
            base.Display();
            // One of two fixed video links, chosen by property mode.
            var videoUrl = AuthContext.AnonymousPropertyMode == PropertyMode.Commercial ? "https://player.vimeo.com/external/98439387.hd.mp4?s=72e3a6f5836f7e27de3e99700d28bb60a003a543&profile_id=119" : "https://player.vimeo.com/external/115311536.hd.mp4?s=4aee341693858e12f3f93e790a91b4e1e93d3b51&profile_id=119";
            videoView.SetVideoURI(Android.Net.Uri.Parse(videoUrl));

            // On phones in landscape, a plain MediaController is used; otherwise the full-screen
            // controller is hosted in controllerFrame.
            if (!ScreenHelper.IsLandscape || ScreenHelper.IsTablet)
                mediaController = new FullScreenMediaController(this, videoUrl, FindViewById<FrameLayout>(Resource.Id.controllerFrame));
            else
                mediaController = new MediaController(this);
            videoView.SetMediaController(mediaController);

            videoView.Start();
        }

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            // Reads the position returned by the full-screen player, defaulting to 0 when no data
            // comes back.
            currentPosition = data?.GetIntExtra("CurrentPosition", 0) ?? 0;
            if (videoView != null)
            {
                videoView.SeekTo(currentPosition);
            }
        }

        protected override void OnDestroy()
        {
            // Handles are checked before stopping and disposing, and the fields are then set to
            // null so later calls see no player.
            if (videoView != null && videoView.Handle.IsValid())
            {
                videoView.StopPlayback();
                videoView.Dispose();
                videoView = null;
            }
            if (mediaController != null && mediaController.Handle.IsValid())
            {
                mediaController.Dispose();
                mediaController = null;
            }
            base.OnDestroy();
        }
    }
}
