/*
 * Starts a sign-in on a background task and passes that task to the activity's WaitForTask with a
 * progress text and an error text. It then hands the server's answer back to the UI thread, where
 * the status picks the next step: device registration, a password reset, an error dialog,
 * fingerprint enrollment or the home screen. Refusals are counted across calls on the same helper,
 * and the running count goes to the screen's callback; a success resets it. A second entry point
 * shows a dialog that switches the API environment and saves it in the client settings.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using ZENDENIX.Mobile.Droid.Activities;
using ZENDENIX.Mobile.Shared;

namespace ZENDENIX.Mobile.Droid
{
    /// <summary>
    /// Signs the user in from a sign-in screen and sends them where the answer leads
    /// </summary>
    public class SigninHelper
    {
        private readonly AccountActivityBase activity;
        /// <summary>
        /// Refusals in a row since the last success; it lives as long as this helper, so a new
        /// helper starts again at zero.
        /// </summary>
        private int invalidCredentialsCount;

        public SigninHelper(AccountActivityBase activity)
        {
            this.activity = activity;
        }

        public void SignIn(SigninArgs args)
        {
            var model = args.Model;
            activity.WaitForTask(Task.Run(async () =>
            {
                var response = await DataService.Auth.SignInAndGetRequiredDataAsync(model.Username, model.Password);
                // The await finishes on a pool thread, and ProcessResponse opens dialogs and
                // starts redirects, so it is posted to the UI thread.
                activity.RunOnUi(() => ProcessResponse(args, response));
            }), "Signing in...", "Error signing in");
        }

        private void ProcessResponse(SigninArgs args, SigninDataResponse response)
        {
            var model = args.Model;
            switch (response.Status)
            {
                case AuthEnums.AuthorizationStatus.Success:
                    // Reset on any success, even one that then redirects to registration or a
                    // password reset.
                    invalidCredentialsCount = 0;
                    // The checks run in this order, and only a response with none of the three
                    // flags is a full login. For example, a response that is both unlinked and due
                    // a password change goes to device registration only.
                    if (response.IsDeviceNotLinked)
                    {
                        activity.RedirectToDeviceRegistration(model.Username);
                    }
                    else if (response.IsPasswordChangeRequired)
                    {
                        activity.RedirectToResetPasswordEmail(model.Username);
                    }
                    else if (response.IsMissingData)
                    {
                        activity.NotificationDialogBuilder().Error("Your account data could not be loaded. Please try again.");
                    }
                    else
                    {
                        // The login event is recorded only on a full login, with AutoLogin set to
                        // "false" and whether a fingerprint was used.
                        ServiceLocator.Get<IAnalyticsService>().Event(new AnalyticsEvent
                        {
                            Action = "Logged In",
                            Attributes = new System.Collections.Generic.Dictionary<string, string>
                            {
                                { "AutoLogin", "false" },
                                { "Fingerprint", model.FingerprintUsed.ToString() }
                            }
                        }, true);
                        // an enrollment goes home from its dialog (ProcessSuccess)
                        if ((activity as FingerprintActivityBase)?.TryFingerprintEnrollment(model) != true)
                            activity.RedirectToHome();
                    }
                    break;
                // A lockout is counted like a wrong password. The count rises before the callback,
                // so the first refusal passes 1 and the third passes 3; the password field is then
                // set back to hidden.
                case AuthEnums.AuthorizationStatus.PasswordOrEmailInvalid:
                case AuthEnums.AuthorizationStatus.AccountLockedOut:
                    invalidCredentialsCount++;
                    args.InvalidCredentials?.Invoke(response, invalidCredentialsCount);
                    args.UpdateShowPasswordVisibility?.Invoke(false);
                    break;
                default:
                    // Any other status is shown as an error, using the status's own description
                    // text.
                    activity.NotificationDialogBuilder().Error(response.Status.ToDescription());
                    break;
            }
        }

        /// <summary>
        /// Lets the user choose the api environment the app talks to
        /// </summary>
        public void ShowEnvironmentDialog(SigninArgs args)
        {
            // The dialog lists the names in this array's order, so the tapped index e.Which maps
            // straight back to the same enum value.
            var environments = Enum.GetValues(typeof(CommonEnums.BuildEnvironment)).Cast<CommonEnums.BuildEnvironment>().ToArray();
            new AlertDialog.Builder(activity)
                .SetTitle("API environment")
                .SetItems(environments.Select(e => e.ToString()).ToArray(), (sender, e) =>
                {
                    var settings = AuthContext.Settings;
                    settings.ApiEnvironment = environments[e.Which];
                    // The new environment is saved first, and then the HTTP client factory is told
                    // to reset its configuration.
                    settings.SaveClientSettings();
                    ServiceLocator.Get<IWebApiHttpClientFactory>().ResetConfiguration();
                })
                .Show();
        }
    }
}
