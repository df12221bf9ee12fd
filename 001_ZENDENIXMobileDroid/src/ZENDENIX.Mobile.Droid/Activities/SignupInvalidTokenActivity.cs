/*
 * Shown when a signup token is rejected. It lets the user restart signup with no prefilled data,
 * call for help with the "Registration" context, or close and return to login. NoHistory keeps the
 * screen off the back stack once the user leaves it.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using ZENDENIX.Mobile.Shared;

namespace ZENDENIX.Mobile.Droid.Activities
{
    [Activity(Label = "Signup Invalid Token",
        Theme = "@style/Theme.ZENDENIX.NoActionBar",
        NoHistory = true,
        WindowSoftInputMode = SoftInput.AdjustResize)]
    public class SignupInvalidTokenActivity : AccountActivityBase
    {
        // Component Setup
        Button nextButton;
        Button cancelButton;
        ImageButton closeButtonTop;

        #region Activity
        protected override void OnCreate(Bundle bundle)
        {
            analyticsView = "Signup";

            base.OnCreate(bundle);

            SetContentView(Resource.Layout.SignupInvalidTokenLayout);

            nextButton = FindViewById<Button>(Resource.Id.signupInvalidTokenNextButton);
            cancelButton = FindViewById<Button>(Resource.Id.signupInvalidTokenCancelButton);
            closeButtonTop = FindViewById<ImageButton>(Resource.Id.signupInvalidTokenCloseButtonTop);

            SetupEvents();
        }
        #endregion

        #region View Setup
        void SetupEvents()
        {
            // Restarts signup, passing null instead of any prior data.
            nextButton.Click += (sender, e) => RedirectToSignUp(null);
            FindViewById<ViewGroup>(Resource.Id.signupInvalidTokenCallLayout).Click += (sender, e) => ZENDENIXHelper.CallZENDENIX("Registration");
            cancelButton.Click += (sender, e) => RedirectToLogin();
            closeButtonTop.Click += (sender, e) => RedirectToLogin();
        }
        #endregion
    }
}
