/*
 * Base class for the account screens. On tablets it narrows the wrapper view once creation is
 * done, and it supplies one Redirect method per destination screen. Each redirect hides the
 * keyboard, builds an Intent for the target passed through WithIntegrationMetadata with the
 * current Intent, adds any extras the target reads under "zendenix:" keys, and starts it.
 * Subclasses call these redirects from click handlers and sign-in callbacks. LockedOutActivity and
 * LoginProblemsActivity read the email under the same "zendenix:email" key that the redirects
 * write.
 */
using Android.Content;
using Android.OS;
using Android.Views;
using ZENDENIX.Mobile.Shared;

namespace ZENDENIX.Mobile.Droid.Activities {

    public class AccountActivityBase : ActivityBase {
        /// <summary>
        /// Runs after OnCreate, so a subclass's SetContentView has already inflated the layout that
        /// FindViewById searches. A layout with no wrapper view returns null and keeps its own
        /// width.
        /// </summary>
        protected override void OnPostCreate(Bundle savedInstanceState) {
            base.OnPostCreate(savedInstanceState);

            if (ScreenHelper.IsTablet) {
                var layout = FindViewById<ViewGroup>(Resource.Id.wrapper);
                if (layout != null) {
                    ViewGroup.LayoutParams parms = layout.LayoutParameters;
                    // GetDimension returns pixels as a float for the current density.
                    // Convert.ToInt32 rounds to nearest with ties to even, so 400.5 becomes 400.
                    // Assigning LayoutParameters back is what makes the view apply the new width.
                    parms.Width = System.Convert.ToInt32(this.Resources.GetDimension(Resource.Dimension.loginFormWidth));
                    layout.LayoutParameters = parms;
                }
            }
        }

        /// <summary>
        /// With no data, the sign-up screen opens without extras. With data, the context object and
        /// step 1 are added together, so the two extras always travel as a pair.
        /// </summary>
        protected void RedirectToSignUp(SignupContext data = null) {
            this.HideKeyboard(); // "this" because FragmentActivity.HideKeyboard(FragmentActivity) can't pass in FragmentActivity
            var intent = new Intent(this, typeof(SignupActivity)).WithIntegrationMetadata(this.Intent);
            if (data != null) {
                intent.PutObject<SignupContext>("zendenix:signup_data", data);
                intent.PutExtra("zendenix:signup_step", 1);
            }
            StartActivity(intent);
        }

        public void RedirectToSignUpEmailSent(string emailAddress) {
            this.HideKeyboard(); // "this" because FragmentActivity.HideKeyboard(FragmentActivity) can't pass in FragmentActivity
            var intent = new Intent(this, typeof(SignupEmailSentActivity)).WithIntegrationMetadata(this.Intent);
            // This is the same "zendenix:email" key that the email-reading screens in this
            // document declare as EXTRA_EMAIL.
            intent.PutExtra("zendenix:email", emailAddress);
            StartActivity(intent);
        }

        protected void RedirectToSignUpInvalidToken() {
            this.HideKeyboard(); // "this" because FragmentActivity.HideKeyboard(FragmentActivity) can't pass in FragmentActivity
            var intent = new Intent(this, typeof(SignupInvalidTokenActivity)).WithIntegrationMetadata(this.Intent);
            StartActivity(intent);
        }

       public void RedirectToLogin() {
            this.HideKeyboard(); // "this" because FragmentActivity.HideKeyboard(FragmentActivity) can't pass in FragmentActivity
            var intent = new Intent(this, typeof(LoginActivity)).WithIntegrationMetadata(this.Intent);
            StartActivity(intent);
        }

        protected void RedirectToLoginProblems(string emailAddress) {
            this.HideKeyboard(); // "this" because FragmentActivity.HideKeyboard(FragmentActivity) can't pass in FragmentActivity
            var intent = new Intent(this, typeof(LoginProblemsActivity)).WithIntegrationMetadata(this.Intent);
            intent.PutExtra("zendenix:email", emailAddress);
            StartActivity(intent);
        }

        public void RedirectToLockedOut(string emailAddress) {
            this.HideKeyboard(); // "this" because FragmentActivity.HideKeyboard(FragmentActivity) can't pass in FragmentActivity
            var intent = new Intent(this, typeof(LockedOutActivity)).WithIntegrationMetadata(this.Intent);
            intent.PutExtra("zendenix:email", emailAddress);
            StartActivity(intent);
        }

        public void RedirectToResetPasswordEmail(string emailAddress) {
            this.HideKeyboard(); // "this" because FragmentActivity.HideKeyboard(FragmentActivity) can't pass in FragmentActivity
            var intent = new Intent(this, typeof(ResetPasswordEmailActivity)).WithIntegrationMetadata(this.Intent);
            intent.PutExtra("zendenix:email", emailAddress);
            StartActivity(intent);
        }

        protected void RedirectToResetPasswordEmailSent() {
            this.HideKeyboard(); // "this" because FragmentActivity.HideKeyboard(FragmentActivity) can't pass in FragmentActivity
            var intent = new Intent(this, typeof(ResetPasswordEmailSentActivity)).WithIntegrationMetadata(this.Intent);
            StartActivity(intent);
        }

        protected void RedirectToResetPasswordInvalidToken() {
            this.HideKeyboard(); // "this" because FragmentActivity.HideKeyboard(FragmentActivity) can't pass in FragmentActivity
            var intent = new Intent(this, typeof(ResetPasswordInvalidTokenActivity)).WithIntegrationMetadata(this.Intent);
            StartActivity(intent);
        }

        protected void RedirectToResetPasswordNewPassword(string token) {
            this.HideKeyboard(); // "this" because FragmentActivity.HideKeyboard(FragmentActivity) can't pass in FragmentActivity
            var intent = new Intent(this, typeof(ResetPasswordNewPasswordActivity)).WithIntegrationMetadata(this.Intent);
            // The reset token is the only value handed to the new-password screen.
            intent.PutExtra("zendenix:reset_password_token", token);
            StartActivity(intent);
        }

        /// <summary>
        /// None of the promo redirects adds extras. Which promo screen opens depends only on the
        /// method called.
        /// </summary>
        protected void RedirectToPromos() {
            this.HideKeyboard(); // "this" because FragmentActivity.HideKeyboard(FragmentActivity) can't pass in FragmentActivity
            var intent = new Intent(this, typeof(PromosActivity)).WithIntegrationMetadata(this.Intent);
            StartActivity(intent);
        }

        protected void RedirectToPromosRealtors() {
            this.HideKeyboard(); // "this" because FragmentActivity.HideKeyboard(FragmentActivity) can't pass in FragmentActivity
            var intent = new Intent(this, typeof(PromosRealtorsActivity)).WithIntegrationMetadata(this.Intent);
            StartActivity(intent);
        }

        protected void RedirectToPromosZENDENIX() {
            this.HideKeyboard(); // "this" because FragmentActivity.HideKeyboard(FragmentActivity) can't pass in FragmentActivity
            var intent = new Intent(this, typeof(PromosZENDENIXActivity)).WithIntegrationMetadata(this.Intent);
            StartActivity(intent);
        }

        protected void RedirectToPromosELearning() {
            this.HideKeyboard(); // "this" because FragmentActivity.HideKeyboard(FragmentActivity) can't pass in FragmentActivity
            var intent = new Intent(this, typeof(PromosELearningActivity)).WithIntegrationMetadata(this.Intent);
            StartActivity(intent);
        }

        /// <summary>
        /// Started for a result. 0x3e9 is 1001 in decimal, the request code that
        /// LoginActivity.OnActivityResult matches before retrying Login on an Ok result. The email
        /// goes under "zendenix:email_address" here, not "zendenix:email".
        /// </summary>
        public void RedirectToDeviceRegistration(string emailAddress) {
            this.HideKeyboard(); // "this" because FragmentActivity.HideKeyboard(FragmentActivity) can't pass in FragmentActivity
            var intent = new Intent(this, typeof(DeviceRegistrationActivity)).WithIntegrationMetadata(this.Intent);
            intent.PutExtra("zendenix:email_address", emailAddress);
            StartActivityForResult(intent, 0x3e9);
        }

        public void RedirectToHome(bool splashy = false) {
            this.HideKeyboard(); // "this" because FragmentActivity.HideKeyboard(FragmentActivity) can't pass in FragmentActivity
            // User has an apparently common dot upgrade. They logged in, but WelcomeActivity never ran.
            // This was a very surprising edge case that happens consistently.
            if (!AuthContext.Settings.WelcomeGuideViewed) {
                // Exactly one of WelcomeActivity or SecureActivity is started, chosen by the
                // welcome-guide flag. Both get PreviousIsTop.
                var intentWelcome = new Intent(this, typeof(WelcomeActivity)).WithIntegrationMetadata(this.Intent);
                // Tells the welcome screen that it was reached as "App Launch".
                intentWelcome.PutExtra("zendenix:source", "App Launch");
                intentWelcome.AddFlags(ActivityFlags.PreviousIsTop);
                StartActivity(intentWelcome);
            }
            else {
                var intent = new Intent(this, typeof(SecureActivity)).WithIntegrationMetadata(this.Intent);
                intent.AddFlags(ActivityFlags.PreviousIsTop);
                StartActivity(intent);
            }

            // Started after the home or welcome intent, so the splash launches on top of it. This
            // intent skips WithIntegrationMetadata and carries only Delay = 1.
            if (splashy) {
                var intent = new Intent(this, typeof(SplashActivityBase));
                intent.PutExtra("Delay", 1);
                StartActivity(intent);
            }
        }
    }
}
