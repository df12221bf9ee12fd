/*
 * Screen with three exits: next reopens the reset-email screen, cancel and the top close button go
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
	/// NoHistory drops this screen from the back stack once the user navigates away from it.
	/// </summary>
	[Activity(Label = "Reset Password Invalid Token", NoHistory = true, WindowSoftInputMode = SoftInput.AdjustResize, Theme = "@style/Theme.ZENDENIX.NoActionBar")]
	public class ResetPasswordInvalidTokenActivity : AccountActivityBase
	{
		private Button nextButton;
		private Button cancelButton;
		private ImageButton closeButtonTop;

		protected override void OnCreate(Bundle bundle)
		{
			analyticsView = "Reset Password";

			base.OnCreate(bundle);

			SetContentView(Resource.Layout.ActivityResetPasswordInvalidToken);

			nextButton = FindViewById<Button>(Resource.Id.nextButton);
			cancelButton = FindViewById<Button>(Resource.Id.cancelButton);
			closeButtonTop = FindViewById<ImageButton>(Resource.Id.closeTopButton);

			SetupEvents();
		}

		void SetupEvents()
		{
			nextButton.Click += (sender, e) =>
			{
				// Passes an empty string as the address instead of carrying one over from an
				// earlier screen.
				RedirectToResetPasswordEmail("");
			};

			FindViewById<ViewGroup>(Resource.Id.ribbonCallButton).Click += (sender, e) =>
			{
				ZENDENIXHelper.CallZENDENIX("Reset Password");
			};

			cancelButton.Click += (sender, e) =>
			{
				RedirectToLogin();
			};

			closeButtonTop.Click += (sender, e) =>
			{
				RedirectToLogin();
			};
		}
	}
}
