/*
 * Lets a user choose a new password after a reset, using the token passed in the launching intent.
 * OnCreate binds the views, wires events, starts fingerprint setup and fetches app settings in the
 * background. Submit checks both fields locally through IsValid, then sends the token and new
 * password to the auth service off the UI thread and branches on the returned status back on the
 * UI thread. On success it either re-enrolls the fingerprint with the new credentials or signs in
 * through ProcessSuccess, which redirects to home or login. Background work posts its view changes
 * through RunOnUi.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content.PM;
using Android.Views;
using Android.Widget;
using ZENDENIX.Mobile.Shared;
using ZENDENIX.Mobile.Shared.Sdk;

namespace ZENDENIX.Mobile.Droid.Activities
{
    [Activity(Label = "Reset Password New Password",
        Theme = "@style/Theme.ZENDENIX.NoActionBar",
        NoHistory = true,
        WindowSoftInputMode = SoftInput.AdjustResize)]
    public class ResetPasswordNewPasswordActivity : FingerprintActivityBase
    {
        /// <summary>
        /// Intent extra key for the reset token; it is read once in OnCreate and sent unchanged
        /// with the new password on submit.
        /// </summary>
        public const string EXTRA_TOKEN = "zendenix:reset_password_token";

        // Component Setup
        string token;
        EditText newPasswordText;
        Button newPasswordShowButton;
        PasswordStrength passwordStrength;
        TextView newPasswordConfirmLabel;
        EditText newPasswordConfirmText;
        Button newPasswordConfirmShowButton;
        Button saveButton;
        Button cancelButton;
        ImageButton closeTopButton;

        #region Activity
        protected override void OnCreate(Android.OS.Bundle bundle)
        {
            analyticsView = "Reset Password";

            base.OnCreate(bundle);

            SetContentView(Resource.Layout.ResetPasswordNewPasswordLayout);

            // GetStringExtra returns null when the extra is absent; the value is passed as-is to
            // ResetPasswordAsync.
            token = Intent.GetStringExtra(EXTRA_TOKEN);

            newPasswordText = FindViewById<EditText>(Resource.Id.resetPasswordNewPasswordText);
            newPasswordShowButton = FindViewById<Button>(Resource.Id.resetPasswordNewPasswordShowButton);
            passwordStrength = FindViewById<PasswordStrength>(Resource.Id.resetPasswordNewPasswordStrength);
            newPasswordConfirmLabel = FindViewById<TextView>(Resource.Id.resetPasswordNewPasswordConfirmLabel);
            newPasswordConfirmText = FindViewById<EditText>(Resource.Id.resetPasswordNewPasswordConfirmText);
            newPasswordConfirmShowButton = FindViewById<Button>(Resource.Id.resetPasswordNewPasswordConfirmShowButton);
            saveButton = FindViewById<Button>(Resource.Id.resetPasswordSaveButton);
            cancelButton = FindViewById<Button>(Resource.Id.resetPasswordCancelButton);
            closeTopButton = FindViewById<ImageButton>(Resource.Id.resetPasswordCloseButtonTop);

            // Runs after every view field is bound, because these steps and the later settings
            // callback use those fields.
            SetupForm();
            SetupEvents();
            SetupFingerprint();
            GetApplicationSettings();
        }
        #endregion

        #region View Setup
        void SetupForm()
        {
            newPasswordText.ShowKeyboard(this);
        }

        void SetupEvents()
        {
            Button genPasswordButton = FindViewById<Button>(Resource.Id.resetPasswordNewPasswordGenerateButton);
            newPasswordShowButton.Click += (sender, e) => ToggleShowPassword();
            // Both show buttons call the same toggle, which flips both fields, so the two fields
            // are revealed or hidden together.
            newPasswordConfirmShowButton.Click += (sender, e) => ToggleShowPassword();
            genPasswordButton.Click += (sender, e) => GetStrongPassword();
            // Recomputes strength on every edit. The confirm label turns the error color while the
            // password is weak and gray_2 once it is valid.
            newPasswordText.AfterTextChanged += (sender, e) =>
            {
                passwordStrength.Password = newPasswordText.Text;
                newPasswordConfirmLabel.SetTextColor(passwordStrength.IsValid ? Resources.GetColorList(Resource.Color.gray_2) : Resources.GetColorList(Resource.Color.error));
                UpdateShowPasswordVisibility(true);
            };
            newPasswordConfirmText.KeyPress += (sender, e) =>
            {
                // Keys default to unhandled so typing still reaches the field; only an Enter
                // key-down submits and is consumed.
                e.Handled = false;

                if (e.Event.Action == KeyEventActions.Down && e.KeyCode == Keycode.Enter)
                {
                    // Submit ignores its sender and arguments, so nulls are passed.
                    Submit(null, null);
                    e.Handled = true;
                }

                UpdateShowPasswordVisibility(true);
            };
            saveButton.Click += Submit;
            FindViewById<ViewGroup>(Resource.Id.resetPasswordNewPasswordCallLayout).Click += (sender, e) => ZENDENIXHelper.CallZENDENIX("Reset Password");
            cancelButton.Click += (sender, e) => RedirectToLogin();
            closeTopButton.Click += (sender, e) => RedirectToLogin();
        }

        void ToggleShowPassword()
        {
            newPasswordText.ToggleShowPassword(newPasswordShowButton);
            newPasswordConfirmText.ToggleShowPassword(newPasswordConfirmShowButton);
        }
        #endregion

        #region Data
        void GetStrongPassword()
        {
            // Runs on a pool thread; the field update below is posted to the UI thread.
            Task.Run(async () =>
            {
                try
                {
                    var password = await DataSdk.Users.GenerateSamplePasswordAsync();

                    // A null result shows an error dialog and leaves both fields unchanged.
                    if (password == null)
                    {
                        this.NotificationDialogBuilder().Error("Error retrieving strong password");
                        return;
                    }

                    this.RunOnUi(() =>
                    {
                        // Fills both fields with the same value so the match check in IsValid
                        // passes. Double quotes are stripped, so a returned "Ab3#kLm9" wrapped in
                        // quotes becomes Ab3#kLm9.
                        newPasswordText.Text = newPasswordConfirmText.Text = password.Replace("\"", string.Empty);

                        // Reveals the generated password only if it is hidden, judged by the show
                        // button's current text.
                        if (newPasswordShowButton.Text == "Show")
                            ToggleShowPassword();
                    });
                }
                catch (Exception ex)
                {
                    // Failures are logged and shown as a toast; the fields keep their old text.
                    ex.ProcessError();
                    TaskActionsDroid.ToastError("Error retrieving strong password");
                }
            });
        }

        void Submit(object sender, EventArgs args)
        {
            // When a check fails, IsValid has already set the error and focused the field, and no
            // request is sent.
            if (IsValid())
            {
                // WaitForTask gets the progress text and the fallback error text; LogExceptions
                // wraps the background task.
                this.WaitForTask(TaskActionsDroid.LogExceptions(
                    Task.Run(async () =>
                    {
                        // result.Status picks the branch below.
                        var result = await DataService.Auth.ResetPasswordAsync(token, newPasswordText.Text);

                        this.RunOnUi(() =>
                        {
                            switch (result.Status)
                            {
                                case ChangePasswordStatus.Success:
                                    // Uses the account email returned by the server as the
                                    // username, together with the password just entered.
                                    var model = new SigninModel { Username = result.LoginEmail, Password = newPasswordText.Text };

                                    // If fingerprint login was active, its stored credentials are
                                    // cleared and re-enrolled with the new password. Otherwise the
                                    // user is signed in directly.
                                    if (fingerprintStage == LoginFingerprintStage.Fingerprint)
                                    {
                                        ClearFingerprint();

                                        fingerprintStage = LoginFingerprintStage.FingerprintEnrollment;

                                        TryFingerprintEnrollment(model, "Confirm fingerprint for updated password");
                                    }
                                    else
                                        ProcessSuccess(null, model);

                                    break;
                                case ChangePasswordStatus.AccountDisabled:
                                    this.NotificationDialogBuilder().Error("Your password could not be reset, as your account is locked out");
                                    break;
                                case ChangePasswordStatus.NewPasswordNotAllowed:
                                    newPasswordText.Error = "Your new password is not allowed. Please try a different one.";
                                    newPasswordText.ShowKeyboard(this);
                                    break;
                                case ChangePasswordStatus.TokenInvalid:
                                    // A rejected token opens the invalid-token screen and carries
                                    // the current intent's integration metadata along.
                                    StartActivity(new Android.Content.Intent(this, typeof(ResetPasswordInvalidTokenActivity)).WithIntegrationMetadata(Intent));
                                    break;
                                default:
                                    this.NotificationDialogBuilder().Error("There was an error resetting your password");
                                    break;
                            }

                            // Re-applies the show-button state once the result has been handled.
                            UpdateShowPasswordVisibility();
                        });
                    })),
                    "Resetting password...",
                    "Error resetting password");
            }

            // Runs as soon as Submit returns, before any server result arrives, for both valid and
            // invalid input.
            UpdateShowPasswordVisibility();
        }

        /// <summary>
        /// Checks run in a fixed order and stop at the first failure, so only one error shows at a
        /// time. For example, "abc" in both fields fails the length check (3 &lt; 7) before
        /// matching is tested. Strength is checked last.
        /// </summary>
        bool IsValid()
        {
            if (newPasswordText.IsEmpty())
            {
                newPasswordText.Error = "Your new password is required.";
                newPasswordText.ShowKeyboard(this);
                return false;
            }

            if (newPasswordText.Text.Length < 7)
            {
                newPasswordText.Error = "Your new password must be at least 7 characters.";
                newPasswordText.ShowKeyboard(this);
                return false;
            }

            if (newPasswordConfirmText.IsEmpty())
            {
                newPasswordConfirmText.Error = "Your confirm new password is required.";
                newPasswordConfirmText.ShowKeyboard(this);
                return false;
            }

            if (newPasswordConfirmText.Text.Length < 7)
            {
                newPasswordConfirmText.Error = "Your confirm new password must be at least 7 characters.";
                newPasswordConfirmText.ShowKeyboard(this);
                return false;
            }

            if (newPasswordText.Text != newPasswordConfirmText.Text)
            {
                newPasswordConfirmText.Error = "Your new passwords don't match.";
                newPasswordConfirmText.ShowKeyboard(this);
                return false;
            }

            if (!passwordStrength.IsValid)
            {
                newPasswordText.Error = "Your new password is too weak.";
                newPasswordText.ShowKeyboard(this);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Called with a null response on the reset success path. It signs in with the new
        /// credentials and loads required data in the background. Missing data or any exception
        /// sends the user to login; otherwise it opens home.
        /// </summary>
        protected override void ProcessSuccess(SigninDataResponse response, SigninModel model)
        {
            TaskActionsDroid.LogExceptions(Task.Run(async () =>
            {
                try
                {
                    var result = await DataService.Auth.SignInAndGetRequiredDataAsync(model.Username, model.Password);

                    this.RunOnUi(() =>
                    {
                        if (result.IsMissingData)
                            RedirectToLogin();
                        else
                            RedirectToHome(false);
                    });
                }
                catch
                {
                    this.RunOnUi(() => RedirectToLogin());
                }
            }));

            // Recorded as soon as sign-in starts, without waiting for it to finish.
            Analytics.Event(new AnalyticsEvent("Password Reset"), true);
        }
        #endregion

        #region View Update
        /// <summary>
        /// The text handlers pass true; Submit passes nothing, which leaves the visibility choice
        /// to the extension.
        /// </summary>
        void UpdateShowPasswordVisibility(bool? isVisible = null)
        {
            newPasswordText.UpdateShowPasswordVisibility(newPasswordShowButton, isVisible);
            newPasswordConfirmText.UpdateShowPasswordVisibility(newPasswordConfirmShowButton, isVisible);
        }
        #endregion

        #region Application Settings
        /// <summary>
        /// If the fetched config sets AuthRevealPasswordByDefaultOnSignUp, the toggle runs once and
        /// flips both fields from their starting state. A null config or any error leaves the
        /// fields as they are.
        /// </summary>
        void GetApplicationSettings()
        {
            Task.Run(async () =>
            {
                try
                {
                    var config = await DataSdk.Settings.GetConfigAsync();

                    if (config == null)
                        return;

                    this.RunOnUi(() =>
                    {
                        if (config.AuthRevealPasswordByDefaultOnSignUp)
                            ToggleShowPassword();
                    });
                }
                catch (Exception ex)
                {
                    ex.ProcessError();
                }
            });
        }
        #endregion
    }
}
