/*
 * Confirms that the reset email step is done. The next button and the top close button both return
 * to login, and the ribbon button starts a call tagged "Reset Password".
 */
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using ZENDENIX.Mobile.Shared;

namespace ZENDENIX.Mobile.Droid.Activities
{
	/// <summary>
	/// NoHistory drops this screen from the back stack once the user navigates away, so it cannot
	/// be revisited with Back.
	/// </summary>
	[Activity(Label = "Reset Password Email Sent", NoHistory = true, WindowSoftInputMode = SoftInput.AdjustResize, Theme = "@style/Theme.ZENDENIX.NoActionBar")]
	public class ResetPasswordEmailSentActivity : AccountActivityBase
	{
		private Button nextButton;
		private ImageButton closeButtonTop;

		protected override void OnCreate(Bundle bundle)
		{
			analyticsView = "Reset Password";

			base.OnCreate(bundle);

			SetContentView(Resource.Layout.ActivityResetPasswordEmailSent);

			nextButton = FindViewById<Button>(Resource.Id.nextButton);
			closeButtonTop = FindViewById<ImageButton>(Resource.Id.closeTopButton);

			SetupEvents();
		}

		void SetupEvents()
		{
			nextButton.Click += (sender, e) =>
			{
				RedirectToLogin();
			};

			FindViewById<ViewGroup>(Resource.Id.ribbonCallButton).Click += (sender, e) =>
			{
				ZENDENIXHelper.CallZENDENIX("Reset Password");
			};

			closeButtonTop.Click += (sender, e) =>
			{
				RedirectToLogin();
			};
		}
	}
}
