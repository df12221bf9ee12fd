/*
 * Launcher entry point that starts crash and analytics reporting, then decides where a returning
 * user lands. Once the base class reports a successful play services check, a background task
 * checks network access and authorization. It then redirects on the UI thread to home, to login or
 * to a password reset screen. The activity is marked NoHistory, so it leaves the back stack once
 * navigated away from.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.OS;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using ZENDENIX.Mobile.Shared;
using ZENDENIX.Mobile.Shared.Sdk;
using IAnalyticsService = ZENDENIX.Mobile.Shared.IAnalyticsService;

namespace ZENDENIX.Mobile.Droid.Activities
{
    [Activity(
        Name = "com.zendenix.mobile.droid.SplashActivity",
        Theme = "@style/Theme.ZENDENIX.NoActionBar",
        Label = "@string/application_name",
        MainLauncher = true,
        Exported = true,
        NoHistory = true
    )]
    [MetaData("android.app.shortcuts", Resource = "@xml/shortcuts")]
    public class SplashActivity : SplashActivityBase
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            // Starts AppCenter with the secret from resources and the analytics and crash modules;
            // only warnings and above are logged, and crash reports attach the logs gathered by
            // AppCenterLoggingSink.
            AppCenter.Start(Resources.GetString(Resource.String.app_center_secret), typeof(Microsoft.AppCenter.Analytics.Analytics), typeof(Microsoft.AppCenter.Crashes.Crashes));
            AppCenter.LogLevel = Microsoft.AppCenter.LogLevel.Warn;
            Microsoft.AppCenter.Crashes.Crashes.GetErrorAttachments = (report) => AppCenterLoggingSink.GetErrorAttachmentLogs();

            // The user id is set now and updated whenever the email address changes, through the
            // event subscription.
            AppCenter.SetUserId(AuthContext.EmailAddress);
            AuthContext.EmailAddressChanged += AppCenter.SetUserId;
            Analytics.Event(new AnalyticsEvent("App Launched"), true);
        }

        protected override void OnValidatePlayServicesSuccess()
        {
            // Runs on a thread-pool thread; exceptions are not rethrown, only logged through
            // LogExceptions.
            var task = Task.Run(async () =>
            {
                var startTime = DateTime.UtcNow;
                await InitDeviceStateAndCheckLogin();

                // When the check finishes in under a second the task waits out the rest: 350 ms
                // elapsed gives a further 650 ms delay, while 1000 ms or more gives none.
                var elapsed = DateTime.UtcNow.Subtract(startTime).TotalMilliseconds;
                if (elapsed < 1000)
                {
                    await Task.Delay(Convert.ToInt32(1000 - elapsed).Milliseconds());
                }
            });

            task.LogExceptions();
        }

        private async Task InitDeviceStateAndCheckLogin(bool disableInternetCheck = false)
        {
            // With the check disabled or the device online, authorization runs; otherwise a
            // no-network dialog appears whose callback redirects to login. The online check is
            // waited on synchronously through Result on this background thread.
            if (disableInternetCheck || NetworkHelper.IsOnlineAsync(true).Result)
            {
                await ExecuteAuthorizationCheck();
            }
            else
            {
                NetworkHelper.ShowNoNetworkDialog(() => RedirectToLogin());
            }
        }

        private async Task<bool> ExecuteAuthorizationCheck()
        {
            try
            {
                // A response with issues takes the failure path; otherwise a revisit is logged,
                // home is posted to the UI thread, and a Logged In event records auto-login, the
                // referrer (or "Direct") and whether the device is secured.
                var response = await DataService.Auth.CheckAuthorizationAndGetRequiredDataAsync(true);

                if (response.HasIssues)
                {
                    ProcessLoginFailure(response);
                    return false;
                }

                await DataSdk.Usage.LogRevisitLoginEventAsync();

                this.RunOnUi(() => RedirectToHome());

                Analytics.Event(new AnalyticsEvent
                {
                    Action = "Logged In",
                    Attributes = new System.Collections.Generic.Dictionary<string, string>
                    {
                        { "AutoLogin", "true" },
                        { "Method", Analytics.Referrer ?? "Direct" },
                        { "DeviceSecured", DeviceHelper.IsSecured.ToString() }
                    }
                }, true);
            }
            catch (Exception)
            {
                // Any exception from the check, the usage log or the analytics call lands here
                // with no response, which routes to login.
                ProcessLoginFailure();
            }

            return true;
        }

        private void ProcessLoginFailure(SigninDataResponse response = null)
        {
            this.RunOnUi(() =>
            {
                // Only a response flagged as needing a password change goes to the reset screen
                // with the stored email; a null response or any other issue goes to login.
                if (response != null && response.IsPasswordChangeRequired)
                {
                    RedirectToResetPasswordEmail(AuthContext.EmailAddress);
                }
                else
                {
                    RedirectToLogin();
                }
            });
        }

    }
}
