/*
 * Shows a screen with a one-time yes/no question, a streamed video, a link button and a back
 * button, and slides it in and out vertically. OnCreate sets the layout and fetches the cache
 * service, and Initialize then hides the question if an earlier answer was cached before wiring
 * the video and click handlers. Answering caches that flag, restyles the two choices, shows the
 * matching follow-up text and sends the vote to the server in the background. The media controller
 * only exists once the video is prepared, so the scroll handler checks for null. OnDestroy stops
 * playback and disposes both native views before the base teardown.
 */
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Graphics;
using Point = Android.Graphics.Point;
using Android.Media;
using Android.Net;
using Android.OS;
using Android.Text.Method;
using Android.Views;
using Android.Widget;
using ZENDENIX.Mobile.Shared;
using ZENDENIX.Mobile.Shared.Sdk;
using View = Android.Views.View;

namespace ZENDENIX.Mobile.Droid.Fragments
{
	public class BrokerOptOutFragment : DataFragmentBase<BrokerOptOutFragmentBundle>
	{
		/// <summary>
		/// Cache key for the answered flag; once AnswerQuestion stores true under it, Initialize
		/// hides the question holder on every later visit.
		/// </summary>
		private const string ANSWERED_QUESTION = "broker-opt-out-answered-question";
		private static ICacheService cacheService;
		private VideoView videoView;
		private MediaController mediaController;

		public override void OnCreate(Bundle savedInstanceState)
		{
			// The bundle declares no members, so an empty one is created when none was passed;
			// this happens before base.OnCreate runs.
			if (data == null)
				data = new BrokerOptOutFragmentBundle();
			base.OnCreate(savedInstanceState);
			layoutResourceId = Resource.Layout.broker_opt_out_fragment;
			analyticsView = "Map Results Settings";
			cacheService = ServiceLocator.Get<ICacheService>();
		}

		protected override void Initialize(Bundle savedInstanceState)
		{
			var answered = false;
			cacheService.TryGet(ANSWERED_QUESTION, out answered);
			// A cached true hides the question, so the user is asked only until they answer once.
			layoutView.FindViewById<ViewGroup>(Resource.Id.questionHolder).Visibility = !answered ? ViewStates.Visible : ViewStates.Gone;
			SetupVideo();
			SetupEvents();
		}

		private void SetupEvents()
		{
			// The label and the check mark of each choice are both wired, so tapping either one
			// gives the same answer.
			layoutView.FindViewById<TextView>(Resource.Id.yesText).Click += delegate { AnswerQuestion(true); };
			layoutView.FindViewById<ImageView>(Resource.Id.yesCheckMark).Click += delegate { AnswerQuestion(true); };
			layoutView.FindViewById<ImageView>(Resource.Id.noCheckMark).Click += delegate { AnswerQuestion(false); };
			layoutView.FindViewById<TextView>(Resource.Id.noText).Click += delegate { AnswerQuestion(false); };
			((ScrollView)layoutView).ScrollChange += (sender, e) =>
			{
				if (mediaController != null)
					mediaController.Hide();
			};
			layoutView.FindViewById<DrawableButton>(Resource.Id.workshopButton).Click += (sender, e) =>
			{
				var intent = new Intent(Intent.ActionView);
				intent.SetData(Uri.Parse("http://blog.workshops.example/workshops"));
				StartActivity(intent);
			};
			// LinkMovementMethod lets links inside this text be tapped.
			layoutView.FindViewById<TextView>(Resource.Id.workshopText).MovementMethod = LinkMovementMethod.Instance;
			layoutView.FindViewById<ImageButton>(Resource.Id.backButton).Click += (sender, e) =>
			{
				NavigationHelper.Back(false, false);
			};
		}

		/// <summary>
		/// Marks the chosen side bold and checked and the other side normal and open, and shows one
		/// of two follow-up texts; for example yes=true shows youCanAlwaysText and hides
		/// youCanNeverText. The vote is sent on a background task with the fragment's cancellation
		/// token, and the UI does not wait for it.
		/// </summary>
		private void AnswerQuestion(bool yes)
		{
			cacheService.Set(ANSWERED_QUESTION, true);
			var typeface = DefaultTypeTextFactory.GetDefaultTypeface(ApplicationContext.Activity);
			layoutView.FindViewById<TextView>(Resource.Id.yesText).SetTypeface(typeface, yes ? TypefaceStyle.Bold : TypefaceStyle.Normal);
			layoutView.FindViewById<ImageView>(Resource.Id.yesCheckMark).SetImageResource(yes ? Resource.Drawable.yes_checkbox_checked : Resource.Drawable.yes_checkbox_open);
			layoutView.FindViewById<ImageView>(Resource.Id.noCheckMark).SetImageResource(!yes ? Resource.Drawable.no_checkbox_checked : Resource.Drawable.no_checkbox_open);
			layoutView.FindViewById<TextView>(Resource.Id.noText).SetTypeface(typeface, !yes ? TypefaceStyle.Bold : TypefaceStyle.Normal);
			layoutView.FindViewById<TextView>(Resource.Id.youCanAlwaysText).Visibility = yes ? ViewStates.Visible : ViewStates.Gone;
			layoutView.FindViewById<TextView>(Resource.Id.youCanNeverText).Visibility = !yes ? ViewStates.Visible : ViewStates.Gone;
			Task.Run(async () =>
			{
				await DataSdk.Users.SaveMlsOfficeBrokerOptInVoteAsync(yes, cts.Token);
			});
		}

		private void SetupVideo()
		{
			videoView = layoutView.FindViewById<VideoView>(Resource.Id.videoView);
			videoView.Prepared += VideoViewPrepared;
			videoView.SetVideoURI(Android.Net.Uri.Parse("https://player.vimeo.com/external/297140578.hd.mp4" +
			                                            "?s=278951630f6ce64ee57f7507082ab49566258129&profile_id=175"));
		}

		private void VideoViewPrepared(object sender, System.EventArgs e)
		{
			// The controller is created only after the video is prepared, which is why
			// mediaController can still be null elsewhere.
			mediaController = new MediaController(Context);
			videoView.SetMediaController(mediaController);
			videoView.SeekTo(100);
		}

		protected override void UpdateActionBarView(ActionBar actionBar)
		{
			actionBar.Hide();
		}

		/// <summary>
		/// Enter slides up from one screen height below to 0 and exit does the reverse, both over
		/// 300 ms; on a 1920 px tall display, entering animates translationY from 1920 to 0.
		/// </summary>
		public override Android.Animation.Animator OnCreateAnimator(FragmentTransit transit, bool enter, int nextAnim)
		{
			var display = Activity.WindowManager.DefaultDisplay;
			var size = new Point();
			display.GetSize(size);
			var height = size.Y;
			var animation = enter
				? Android.Animation.ObjectAnimator.OfFloat(this, "translationY", height, 0)
				: Android.Animation.ObjectAnimator.OfFloat(this, "translationY", 0, height);
			animation.SetDuration(300);
			return animation;
		}

		public override void OnDestroy()
		{
			// The handle check keeps the code from touching Java objects that are already
			// released, and nulling the fields makes a second call skip this block.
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

	public class BrokerOptOutFragmentBundle : FragmentBundle
	{
	}
}
