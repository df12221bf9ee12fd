/*
 * Plays the video URI passed in the launching intent in a full-screen VideoView with no title bar,
 * with a FullScreenMediaController attached. OnCreate reads the intent extras, connects the view
 * and controller, seeks to the saved position and subscribes to Prepared. The Prepared handler
 * then starts playback, either at once when the position is 0 or after the player reports that a
 * seek has completed. OnDestroy stops playback, disposes the view and the controller, and clears
 * both fields.
 */
using System;
using Android.App;
using Android.OS;
using Android.Net;
using Android.Widget;
using Android.Views;
using Android.Media;
using ZENDENIX.Mobile.Shared;

namespace ZENDENIX.Mobile.Droid.Activities
{
    [Activity(Label = "FullScreenVideoActivity")]
    public class FullScreenVideoActivity : Activity, IVideoActivity
    {
        private VideoView videoView;
        private MediaController mediaController;
        /// <summary>
        /// Playback offset from the "CurrentPosition" extra, in milliseconds as VideoView.SeekTo
        /// expects. It is read only when the full-screen flag is true, and otherwise stays 0.
        /// </summary>
        private int currentPosition;


        public VideoView VideoView => videoView;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // This must run before SetContentView, because Android rejects window features
            // requested after content has been added.
            RequestWindowFeature(WindowFeatures.NoTitle);

            SetContentView(Resource.Layout.FullScreenVideoView);

            videoView = FindViewById<VideoView>(Resource.Id.fullscreenVideoView);

            if (Intent.GetBooleanExtra("FullScreenIndicator", false))
            {
                Window.SetFlags(WindowManagerFlags.Fullscreen, WindowManagerFlags.Fullscreen);
                this.currentPosition = Intent.GetIntExtra("CurrentPosition", 0);
            }
            else 
            {
                Finish();
            }

            string videoUri = Intent.GetStringExtra("VideoUri");

            Android.Net.Uri uri = Android.Net.Uri.Parse(videoUri);
            videoView.SetVideoURI(uri);
            mediaController = new FullScreenMediaController(this, videoUri);
            mediaController.SetAnchorView(videoView);
            videoView.SetMediaController(mediaController);
            // For a nonzero position, playback is started by the SeekComplete handler attached in
            // VideoView_Prepared, not here.
            videoView.SeekTo(this.currentPosition);
            videoView.Prepared += VideoView_Prepared;
        }

        /// <summary>
        /// With position 0, playback starts at once. Otherwise the SeekComplete subscription starts
        /// it. That subscription stays attached, so any later seek on the same player also calls
        /// Start.
        /// </summary>
        private void VideoView_Prepared(object sender, EventArgs e)
        {
            (sender as MediaPlayer).SeekComplete += delegate (object Prepared_obj, EventArgs Prepared_args)
            {
                videoView.Start();
            };
            if (this.currentPosition == 0)
            {
                videoView.Start();
            }
        }

        protected override void OnDestroy()
        {
            // Handle.IsValid avoids calling into a Java peer that is already released. Setting the
            // fields to null makes a repeated call skip this cleanup.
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
