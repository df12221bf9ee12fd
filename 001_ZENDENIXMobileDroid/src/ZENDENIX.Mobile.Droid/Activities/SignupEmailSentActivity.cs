/*
 * Confirms that a signup email was sent. It shows the address from the intent extra inside the
 * layout's text, and offers a call row and a close button that returns to login.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using ZENDENIX.Mobile.Shared;

namespace ZENDENIX.Mobile.Droid.Activities
{
    [Activity(Label = "Signup Email Sent",
        Theme = "@style/Theme.ZENDENIX.NoActionBar",
        NoHistory = true,
        WindowSoftInputMode = SoftInput.AdjustResize)]
    public class SignupEmailSentActivity : AccountActivityBase
    {
        /// <summary>
        /// Key for the email address shown on this screen.
        /// </summary>
        public const string EXTRA_EMAIL = "zendenix:email";

        ImageButton closeButtonTop;

        #region Activity
        protected override void OnCreate(Bundle bundle)
        {
            analyticsView = "Signup";

            base.OnCreate(bundle);

            SetContentView(Resource.Layout.SignupEmailSentLayout);

            var email = Intent.GetStringExtra(EXTRA_EMAIL);

            closeButtonTop = FindViewById<ImageButton>(Resource.Id.signupEmailSentCloseButtonTop);

            var emailText = FindViewById<TextView>(Resource.Id.signupEmailSentText);
            // The layout text acts as a format template, and the email is substituted into its
            // placeholder.
            emailText.Text = emailText.Text.WithFormat(email);

            SetupEvents();
        }
        #endregion

        #region View Setup
        void SetupEvents()
        {
            FindViewById<ViewGroup>(Resource.Id.signupEmailSentCallLayout).Click += (sender, e) => ZENDENIXHelper.CallZENDENIX("Registration");
            closeButtonTop.Click += (sender, e) => RedirectToLogin();
        }
        #endregion
    }
}
