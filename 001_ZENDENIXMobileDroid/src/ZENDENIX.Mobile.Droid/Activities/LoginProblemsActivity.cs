/*
 * Screen shown after the third failed sign-in. It reads the email from the "zendenix:email" extra
 * and themes the background by the anonymous property mode. It offers a password reset for that
 * email or a return to login.
 */
using Android.App;
using Android.OS;
using Android.Widget;
using ZENDENIX.Mobile.Shared;

namespace ZENDENIX.Mobile.Droid.Activities {

    [Activity(Theme="@style/Theme.ZENDENIX.NoActionBar", NoHistory = true)]
    public class LoginProblemsActivity : AccountActivityBase {
        public const string EXTRA_EMAIL = "zendenix:email";

        string emailAddress;

        protected override void OnCreate(Bundle bundle) {
            this.analyticsView = "Login Problems";
            base.OnCreate(bundle);
            this.SetContentView(Resource.Layout.loginproblems);

            this.emailAddress = this.Intent.GetStringExtra(EXTRA_EMAIL);

            this.FindViewById(Resource.Id.root_view).SetBackgroundResource(ApplicationTheme.Get(AuthContext.AnonymousPropertyMode).LoginBackgroundGradientDrawableId);
            this.SetupEvents();
        }

        private void SetupEvents() {
            this.FindViewById<Button>(Resource.Id.reset_password).Click += delegate {
                this.RedirectToResetPasswordEmail(emailAddress);
            };

            this.FindViewById<Button>(Resource.Id.try_again).Click += delegate {
                // LoginActivity is SingleTask, so this returns to its running instance if there is
                // one. NoHistory drops this screen from the back stack.
                this.RedirectToLogin();
            };
        }
    }
}
