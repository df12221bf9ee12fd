/*
 * A MediaController that adds a full-screen toggle button and, when given an anchor frame, keeps
 * that frame above the controller. The same class serves both the windowed player and
 * FullScreenVideoActivity. The "FullScreenIndicator" intent extra tells it which role it has.
 * Entering full screen starts FullScreenVideoActivity for a result, passing the video URI and
 * position. Exiting returns the position as the result and finishes. The hosting Context must be
 * an Activity that implements IVideoActivity.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;

namespace ZENDENIX.Mobile.Droid.Activities
{
    public class FullScreenMediaController : MediaController
    {
        #region Fields
        /// <summary>
        /// Forwarded to the full-screen activity as the "VideoUri" extra.
        /// </summary>
        private string videoUri;
        private ImageButton fullScreen;
        private bool isFullScreen;
        private FrameLayout anchorView;
        #endregion

        public FullScreenMediaController(Context context, string videoUri, FrameLayout anchroView = null) : base(context)
        {
            this.videoUri = videoUri;
            
            this.anchorView = anchroView;
        }


        /// <summary>
        /// The toggle button is built and added here rather than in the constructor, so it exists
        /// only after an anchor is set.
        /// </summary>
        public override void SetAnchorView(Android.Views.View view)
        {
            base.SetAnchorView(view);

            fullScreen = new ImageButton(Context);
            fullScreen.SetMaxHeight(20);
            fullScreen.SetMinimumHeight(20);
            fullScreen.SetMaxWidth(20);
            fullScreen.SetMinimumWidth(20);
            fullScreen.SetBackgroundColor(Color.Transparent);

            // The margins are raw pixel values, and the button sits at the top right of the
            // controller.
            FrameLayout.LayoutParams layoutParams = new FrameLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent)
            {
                Gravity = Android.Views.GravityFlags.Right | Android.Views.GravityFlags.Top,
                RightMargin = 85,
                TopMargin = 50
            };

            AddView(fullScreen, layoutParams);

            // The full-screen activity is launched with this extra set to true, so this controller
            // knows it should exit rather than enter.
            isFullScreen = ((Android.App.Activity)Context).Intent.GetBooleanExtra("FullScreenIndicator", false);

            fullScreen.SetImageResource(isFullScreen ? Resource.Drawable.ic_fullscreen_exit : Resource.Drawable.ic_fullscreen);

            fullScreen.Click += FullScreenClick;
        }

        /// <summary>
        /// Sets the anchor frame's bottom margin to the controller's new height, so a
        /// 150-pixel-tall controller lifts the frame by 150 pixels. The frame must sit in a
        /// RelativeLayout for the cast to hold.
        /// </summary>
        protected override void OnSizeChanged(int w, int h, int oldw, int oldh)
        {
            base.OnSizeChanged(w, h, oldw, oldh);

            if (anchorView != null)
            {
                RelativeLayout.LayoutParams layoutParams = (RelativeLayout.LayoutParams)anchorView.LayoutParameters;
                layoutParams.SetMargins(0, 0, 0, h);
                anchorView.LayoutParameters = layoutParams;
                anchorView.RequestLayout();
            }
        }

        #region "Private Methods"

        private void FullScreenClick(object sender, EventArgs e)
        {
            Intent intent = new Intent(Context, typeof(FullScreenVideoActivity));

            if (isFullScreen) // close full screen
            {
                IVideoActivity videoActivity = Context as IVideoActivity;

                Intent returnIntent = new Intent();
                // Hands the playback position back through an Ok result, so the windowed player
                // can resume from it.
                returnIntent.PutExtra("CurrentPosition", videoActivity.VideoView.CurrentPosition);
                ((Android.App.Activity)Context).SetResult(Android.App.Result.Ok, returnIntent);
                ((Android.App.Activity)Context).Finish();
            }
            else
            {
                intent.PutExtra("FullScreenIndicator", true);
                intent.PutExtra("VideoUri", videoUri);

                IVideoActivity videoActivity = Context as IVideoActivity;

                intent.PutExtra("CurrentPosition", videoActivity.VideoView.CurrentPosition);
                ((Android.App.Activity)Context).StartActivityForResult(intent, 1212);
            }
        }
        #endregion
    }
}
