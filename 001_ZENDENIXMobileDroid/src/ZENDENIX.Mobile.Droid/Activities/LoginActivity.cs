/*
 * Entry screen for signing in. OnCreate builds a SigninHelper and inflates the layout. Display
 * then finds every view and fills in stored state, and SetupEvents wires handlers that use those
 * fields, so the order of these calls matters. Login validates a SigninModel built from the form
 * or a fingerprint credential and hands SigninArgs to the helper. The helper's InvalidCredentials
 * callback chooses between an inline error, LoginProblemsActivity and LockedOutActivity, and
 * success goes to RedirectToHome.
 */
using System;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using ZENDENIX.Mobile.Shared;
using ZENDENIX.Mobile.Shared.Sdk;

namespace ZENDENIX.Mobile.Droid.Activities {

    /// <summary>
    /// SingleTask reuses a running instance, which then receives OnNewIntent instead of a fresh
    /// OnCreate.
    /// </summary>
    [Activity(Label = "Login",
              Theme = "@style/Theme.ZENDENIX.NoActionBar",
              LaunchMode = LaunchMode.SingleTask,
              WindowSoftInputMode = SoftInput.AdjustResize | SoftInput.StateUnchanged)]

    /// <summary>
    /// This is the landing page when you open the app or are directed to the login page due to no login information.
    /// </summary>
    public class LoginActivity : FingerprintActivityBase {
        public const string EXTRA_LOGIN_CONDITION = "zendenix:login_condition";

        CachedImageView logo;
        CustomToggleSwitch applicationModeSwitch;
        CustomEditText emailText;
        CustomEditText passwordText;
        Button passwordShowButton;
        Button loginButton;
        Button forgotPasswordButton;
        Button signupButton;
        Button supportButton;
        CachedImageView promoTab;
        SigninHelper signinHelper;
        /// <summary>
        /// Counts taps on the logo. It is never reset, so every tap from the tenth onward opens the
        /// environment dialog.
        /// </summary>
        int logoClicks = 0;

        protected override void OnCreate(Bundle bundle) {
            this.analyticsView = "Login";

            this.signinHelper = new SigninHelper(this);

            base.OnCreate(bundle);
            this.SetContentView(Resource.Layout.login);

            this.Display();
            this.SetupEvents();
            this.SetupFingerprint();
        }

        private void Display() {
            var profile = AuthContext.Profile;
            this.logo = this.FindViewById<CachedImageView>(Resource.Id.login_logo);
            this.applicationModeSwitch = this.FindViewById<CustomToggleSwitch>(Resource.Id.login_mode_switch);
            this.emailText = this.FindViewById<CustomEditText>(Resource.Id.login_email);
            this.passwordText = this.FindViewById<CustomEditText>(Resource.Id.login_password);
            this.passwordShowButton = this.FindViewById<Button>(Resource.Id.login_password_show);
            this.loginButton = this.FindViewById<Button>(Resource.Id.login_submit);
            this.forgotPasswordButton = this.FindViewById<Button>(Resource.Id.login_forgot_password_link);
            this.signupButton = this.FindViewById<Button>(Resource.Id.login_sign_up_link);
            this.supportButton = this.FindViewById<Button>(Resource.Id.contact_customer_support_link);
            this.promoTab = this.FindViewById<CachedImageView>(Resource.Id.login_promo_button);

            // Update the background based on the anonymous session property mode.
            var theme = ApplicationTheme.Get(AuthContext.AnonymousPropertyMode);
            this.FindViewById<CachedImageView>(Resource.Id.login_background).SetImageResource(theme.LoginBackgroundDrawableId);
            // Set here, before SetupEvents attaches CheckedChange, so loading the profile's
            // preferred mode does not write AnonymousPropertyMode. The background above still
            // follows the anonymous mode.
            this.applicationModeSwitch.Checked = (profile.PreferredPropertyMode == PropertyMode.Commercial);

            // Logo
            var logoUrl = profile.CoBrand?.LogoPreferredFullSizeUrl;
            // A co-brand URL replaces the default logo by loading the remote image and hiding the
            // default one. With no URL, the default stays visible.
            if (string.IsNullOrEmpty(logoUrl) == false) {
                this.logo.SetUrl(logoUrl);
                FindViewById<CachedImageView>(Resource.Id.login_logo_default).Visibility = ViewStates.Gone;
            }

            this.emailText.Text = AuthContext.EmailAddress;
            // A remembered email leaves only the password to type, so the keyboard opens on that
            // field.
            if (string.IsNullOrEmpty(this.emailText.Text) == false)
                passwordText.ShowKeyboard(this);
        }

        private void SetupEvents() {
            this.applicationModeSwitch.CheckedChange += (sender, e) => {
                var ModeChanged = applicationModeSwitch.Checked ? PropertyMode.Commercial : PropertyMode.Residential;
                AuthContext.AnonymousPropertyMode = ModeChanged;
                FindViewById<CachedImageView>(Resource.Id.login_background).SetImageResource(ApplicationTheme.Get(ModeChanged).LoginBackgroundDrawableId);
            };

            this.emailText.FocusChange += (sender, e) => {
                // The typed email is stored only when the field loses focus. That stored value is
                // what Display prefills next time.
                if (e.HasFocus == false)
                    AuthContext.EmailAddress = emailText.Text;
            };

            this.passwordText.KeyPress += (sender, e) => {
                // Other keys stay unhandled so they reach the field normally. Only an Enter
                // key-down submits and is consumed. The show-password button is refreshed on every
                // key event either way.
                e.Handled = false;
                if (e.Event.Action == KeyEventActions.Down && e.KeyCode == Keycode.Enter) {
                    this.Login();
                    e.Handled = true;
                }

                this.passwordText.UpdateShowPasswordVisibility(this.passwordShowButton, true);
            };

            this.passwordShowButton.Click += (sender, e) => this.passwordText.ToggleShowPassword(this.passwordShowButton);

            this.loginButton.Click += (sender, e) => this.Login();

            this.forgotPasswordButton.Click += (sender, e) => this.RedirectToResetPasswordEmail(emailText.Text);

            this.signupButton.Click += (sender, e) => this.RedirectToSignUp();

            this.supportButton.Click += (sender, e) => ZENDENIXHelper.CallZENDENIX("Login");

            this.promoTab.Click += (sender, e) => this.RedirectToPromos();

            var activityRootView = FindViewById<ViewGroup>(Resource.Id.root_view);
            var softKeyboardListener = new SoftKeyboardLayoutListener(activityRootView);
            // Hides the promo tab while the soft keyboard is open and shows it again when the
            // keyboard closes.
            softKeyboardListener.SoftKeyboardChanged += (sender, e) => promoTab.Visibility = e ? ViewStates.Gone : ViewStates.Visible;

            this.logo.Click += (sender, e) => {
                this.logoClicks++;
                if (this.logoClicks >= 10) {
                    // Builds from the current form values, so the environment dialog receives the
                    // same args a real sign-in would.
                    var model = GetSigninModel();
                    var args = GetSigninArgs(model);
                    signinHelper.ShowEnvironmentDialog(args);
                }
            };
        }

        protected override void Login(string fingerprintCredential = null) {
            var model = this.GetSigninModel(fingerprintCredential);
            var errors = model.Validate();

            // Both fields are cleared before new errors are set, so a field corrected since the
            // last attempt loses its stale message.
            this.emailText.ClearError();
            this.passwordText.ClearError();

            if (errors.Any()) {
                this.passwordText.SetErrorIfFailedValidation("Password", errors);
                this.emailText.SetErrorIfFailedValidation("Username", errors);
                passwordText.UpdateShowPasswordVisibility(passwordShowButton);
            }
            else {
                var args = this.GetSigninArgs(model);
                signinHelper.SignIn(args);
            }
        }

        private SigninModel GetSigninModel(String fingerprintCredential = null) {
            // A fingerprint credential "abc" gives Password "abc" and FingerprintUsed true. A null
            // credential falls back to the typed password with FingerprintUsed false. An empty
            // string is kept as the password, since ?? only skips null, yet FingerprintUsed is
            // false.
            return new SigninModel() {
                PropertyMode = this.applicationModeSwitch.Checked ? PropertyMode.Commercial : PropertyMode.Residential,
                Username = this.emailText.Text,
                Password = (fingerprintCredential ?? this.passwordText.Text), // Use fingerprint credential first, if non-null.
                FingerprintUsed = !String.IsNullOrEmpty(fingerprintCredential)
            };
        }

        private SigninArgs GetSigninArgs(SigninModel model) {
            return new SigninArgs() {
                Model = model,
                InvalidCredentials = (response, invalidCredentialsCount) => {
                    // The password is cleared on every failed attempt. The checks then run in
                    // order, and a count of exactly 3 wins even when no attempts remain. So the
                    // third failure always goes to LoginProblemsActivity, and a later failure with
                    // 0 remaining goes to LockedOutActivity.
                    this.passwordText.Text = String.Empty;
                    if (invalidCredentialsCount == 3) {
                        this.RedirectToLoginProblems(model.Username);
                    }
                    else if (response.RemainingAttempts == 0) {
                        this.RedirectToLockedOut(model.Username);
                    }
                    else if (response.RemainingAttempts != null) {
                        // RemainingAttempts fills the first placeholder and the plural suffix
                        // fills the second: 2 gives "s" and 1 gives "".
                        this.passwordText.Error = Resources.GetString(response.IsPasswordChangeRequired ? Resource.String.login_password_text_change_required : Resource.String.login_password_text_invalid).WithFormat(response.RemainingAttempts, response.RemainingAttempts == 1 ? "" : "s");
                        passwordText.ShowKeyboard(this);
                    }
                    else {
                        // With no RemainingAttempts in the response, the error is placed on the
                        // email field instead.
                        this.emailText.Error = "Invalid email address. Please try again";
                        emailText.ShowKeyboard(this);
                    }
                },
                UpdateShowPasswordVisibility = (isVisible) => passwordText.UpdateShowPasswordVisibility(passwordShowButton, isVisible)
            };
        }

        protected override void ProcessSuccess(SigninDataResponse response, SigninModel model) {
            this.RedirectToHome();
        }

        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data) {
            // 1001 matches the request code used by RedirectToDeviceRegistration. On Ok, Login
            // runs again with no fingerprint credential, reading the form as it now stands.
            if (requestCode == 1001 && (int)resultCode == (int)Result.Ok) 
                Login();
            base.OnActivityResult(requestCode, resultCode, data);
        }

        protected override void OnResume() {
            MaintenanceMessageHelper.CheckForMessages();
            base.OnResume();
        }

        protected override void OnNewIntent(Intent intent) {
            this.Log("New intent received for LoginActivity: {0}".WithFormat(intent.Extras)); 

            // Extras are merged into this activity's own Intent, so later reads, including
            // WithIntegrationMetadata(this.Intent) in the redirects, see them. An intent with no
            // extras is not passed on to base.OnNewIntent.
            if (intent.Extras != null) {
                this.Intent.PutExtras(intent.Extras);
                base.OnNewIntent(intent);
            }
        }
    }
}
