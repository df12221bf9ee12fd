/*
 * Promo screen for three agents from PromoRealtor.Get, each with a photo, company and video.
 * visibleIndex picks the shown agent; it comes from saved state or the launch intent and defaults
 * to 0. The selector labels and click handlers exist only on tablets or in portrait. On a phone in
 * landscape, just the video is set. When the full-screen controller returns, its "CurrentPosition"
 * extra drives a seek, and playback restarts once that seek completes.
 */
using System;
using System.Collections.Generic;

using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Media;
using Android.OS;
using Android.Widget;

using ZENDENIX.Mobile.Shared;
using ZENDENIX.Mobile.Shared.Sdk;

namespace ZENDENIX.Mobile.Droid.Activities
{
    [Activity(Theme = "@style/Theme.ZENDENIX.NoActionBar")]
    public class PromosRealtorsActivity : PromosActivityBase, IVideoActivity
    {
        /// <summary>
        /// The same key is used for the launch intent extra and the saved instance state.
        /// </summary>
        public const string EXTRA_VISIBLE_INDEX = "zendenix:visible_index";

        private VideoView videoView;
        private Int32 currentPosition = 0;
        private MediaController mediaController;
        private CachedImageView realtorPhoto;
        private TextView realtorName;
        private TextView realtorCompany;
        private CachedImageView realtorOption1Photo;
        private TextView realtorOption1Description;
        private CachedImageView realtorOption2Photo;
        private TextView realtorOption2Description;
        private CachedImageView realtorOption3Photo;
        private TextView realtorOption3Description;
        private int visibleIndex;
        private List<PromoRealtor> realtors;

        protected override void OnCreate(Bundle bundle)
        {
            analyticsView = "Promos Realtors";
            base.OnCreate(bundle);

            // A restored bundle wins over the launch intent. For example, a screen launched with 2
            // and then rotated restores 2 from the bundle. If the key is missing from the bundle,
            // GetInt returns 0.
            visibleIndex = bundle != null ? bundle.GetInt(EXTRA_VISIBLE_INDEX) : Intent.GetIntExtra(EXTRA_VISIBLE_INDEX, defaultValue: 0);

            SetContentView(Resource.Layout.PromosRealtorsActivity);
            videoView = FindViewById<VideoView>(Resource.Id.videoView);
            realtorPhoto = FindViewById<CachedImageView>(Resource.Id.realtorPhoto);
            realtorName = FindViewById<TextView>(Resource.Id.realtorName);
            realtorCompany = FindViewById<TextView>(Resource.Id.realtorCompany);
            realtorOption1Photo = FindViewById<CachedImageView>(Resource.Id.realtorOption1Photo);
            realtorOption1Description = FindViewById<TextView>(Resource.Id.realtorOption1Description);
            realtorOption2Photo = FindViewById<CachedImageView>(Resource.Id.realtorOption2Photo);
            realtorOption2Description = FindViewById<TextView>(Resource.Id.realtorOption2Description);
            realtorOption3Photo = FindViewById<CachedImageView>(Resource.Id.realtorOption3Photo);
            realtorOption3Description = FindViewById<TextView>(Resource.Id.realtorOption3Description);

            // Subscribed before Display, which sets the video URI and starts playback.
            videoView.Prepared += VideoViewPrepared;

            Display();
            // Uses the same condition as Display's label filling, since the option views are only
            // used in that layout.
            if (ScreenHelper.IsTablet || ScreenHelper.IsPortrait)
                SetupEvents();
        }

        protected override void Display()
        {
            base.Display();

            // The list needs at least three entries, because indices 0 to 2 are read directly here
            // and in SelectAgent.
            realtors = PromoRealtor.Get(AuthContext.AnonymousPropertyMode);
            if (ScreenHelper.IsTablet || ScreenHelper.IsPortrait)
            {
                realtorOption1Description.Text = realtors[0].State;
                realtorOption2Description.Text = realtors[1].State;
                realtorOption3Description.Text = realtors[2].State;
            }

            SelectAgent(visibleIndex);
        }

        /// <summary>
        /// When the player is ready, a SeekComplete handler is attached so playback starts after a
        /// seek finishes, for example the seek in OnActivityResult.
        /// </summary>
        private void VideoViewPrepared(object sender, EventArgs e)
        {
            (sender as MediaPlayer).SeekComplete += (Prepared_obj, Prepared_args) =>
            {
                videoView.Start();
            };
        }

        /// <summary>
        /// Stores the index, then shows that agent. The photo is picked by index: 0 and 1 get their
        /// own drawables and any other value gets the third one, with lease variants used in
        /// Commercial mode. The selected option gets the chip image and the active color; the other
        /// two are shown as deactivated.
        /// </summary>
        private void SelectAgent(int index)
        {
            visibleIndex = index;
            var realtor = realtors[visibleIndex];

            if (ScreenHelper.IsTablet || ScreenHelper.IsPortrait)
            {
                realtorName.Text = realtor.Name;
                var photoId = AuthContext.AnonymousPropertyMode == PropertyMode.Commercial ? (
                        index == 0 ? Resource.Drawable.promos_realtor_one_lease :
                        index == 1 ? Resource.Drawable.promos_realtor_two_lease :
                                     Resource.Drawable.promos_realtor_three_lease
                    ) : (
                        index == 0 ? Resource.Drawable.promos_realtor_one :
                        index == 1 ? Resource.Drawable.promos_realtor_two :
                                     Resource.Drawable.promos_realtor_three
                    );
                realtorPhoto.SetImageResource(photoId);
                realtorCompany.Text = realtor.Company;

                var chipId = AuthContext.AnonymousPropertyMode == PropertyMode.Commercial ? Resource.Drawable.telephone_white_chip : Resource.Drawable.telephone_yellow_chip;
                var activeColor = AuthContext.AnonymousPropertyMode == PropertyMode.Commercial ? Resource.Color.darkOrchid : Resource.Color.white;
                realtorOption1Photo.SetImageResource(index == 0 ? chipId : Resource.Drawable.button_contact_deactivated);
                realtorOption1Description.SetTextColor(index == 0 ? activeColor : Resource.Color.purpleHeart);
                realtorOption2Photo.SetImageResource(index == 1 ? chipId : Resource.Drawable.button_contact_deactivated);
                realtorOption2Description.SetTextColor(index == 1 ? activeColor : Resource.Color.purpleHeart);
                realtorOption3Photo.SetImageResource(index == 2 ? chipId : Resource.Drawable.button_contact_deactivated);
                realtorOption3Description.SetTextColor(index == 2 ? activeColor : Resource.Color.purpleHeart);
            }

            // The video is set in every orientation. A new controller is created on each
            // selection: the full-screen one is hosted in the videoController frame in portrait or
            // on tablets, and a plain MediaController is used on phones in landscape.
            videoView.SetVideoURI(Android.Net.Uri.Parse(realtor.VideoUrl));
            if (!ScreenHelper.IsLandscape || ScreenHelper.IsTablet)
                mediaController = new FullScreenMediaController(this, realtor.VideoUrl, FindViewById<FrameLayout>(Resource.Id.videoController));
            else
                mediaController = new MediaController(this);
            videoView.SetMediaController(mediaController);
            videoView.Start();
        }

        protected override void SetupEvents()
        {
            base.SetupEvents();

            realtorOption1Photo.Click += (sender, e) => SelectAgent(0);
            realtorOption2Photo.Click += (sender, e) => SelectAgent(1);
            realtorOption3Photo.Click += (sender, e) => SelectAgent(2);
        }

        /// <summary>
        /// Missing result data gives position 0, so the video seeks back to the start.
        /// </summary>
        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            currentPosition = data?.GetIntExtra("CurrentPosition", 0) ?? 0;
            if(videoView != null)
            {
                videoView.SeekTo(currentPosition);
            }
        }

        /// <summary>
        /// Saves the selected agent so that recreation, for example after rotation, shows the same
        /// one.
        /// </summary>
        protected override void OnSaveInstanceState(Bundle outState)
        {
            outState.PutInt(EXTRA_VISIBLE_INDEX, visibleIndex);
            base.OnSaveInstanceState(outState);
        }

        protected override void OnDestroy()
        {
            // Checking the handle skips teardown when the underlying Java object is already gone.
            // The video is stopped and released before the controller, and both fields are set to
            // null.
            if(videoView != null && videoView.Handle.IsValid())
            {
                videoView.StopPlayback();
                videoView.Dispose();
                videoView = null;
            }
            if(mediaController != null && mediaController.Handle.IsValid())
            {
                mediaController.Dispose();
                mediaController = null;
            }
            base.OnDestroy();
        }

        /// <summary>
        /// Exposes the player through IVideoActivity.
        /// </summary>
        public VideoView VideoView => videoView;
    }
}
