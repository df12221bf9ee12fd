/*
 * Handles view links for the listed hosts under the http, https and zendenix schemes, and routes
 * each one by substrings of the lowercased link to password reset, account creation, report
 * viewing, an in-app shortcut or, failing all of those, the login screen. The reset and signup
 * branches check a token through DataService.Auth on a background task, then return to the UI
 * thread through RunOnUi before redirecting. The report branch may first need the storage write
 * permission, and the activity then closes from HandlePermissionResult. Every link, whatever its
 * branch, also produces a "Deep Link Viewed" analytics event.
 */
using System;
using System.Linq;
using System.Threading.Tasks;

using Android;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;

using ZENDENIX.Mobile.Shared;
using ZENDENIX.Mobile.Shared.Sdk;
using Permission = Android.Content.PM.Permission;

namespace ZENDENIX.Mobile.Droid.Activities
{
    // Each filter pairs one scheme with one host for VIEW intents; the Default and Browsable
    // categories let links opened from a browser or another app reach this activity.
    [IntentFilter(new[] { Intent.ActionView }, Categories = new[] { Intent.CategoryDefault, Intent.CategoryBrowsable }, DataScheme = "http", DataHost = "www.propertydata.example", DataPathPrefix = "")]
    [IntentFilter(new[] { Intent.ActionView }, Categories = new[] { Intent.CategoryDefault, Intent.CategoryBrowsable }, DataScheme = "https", DataHost = "www.propertydata.example", DataPathPrefix = "")]
    [IntentFilter(new[] { Intent.ActionView }, Categories = new[] { Intent.CategoryDefault, Intent.CategoryBrowsable }, DataScheme = "zendenix", DataHost = "www.propertydata.example", DataPathPrefix = "")]
    [IntentFilter(new[] { Intent.ActionView }, Categories = new[] { Intent.CategoryDefault, Intent.CategoryBrowsable }, DataScheme = "http", DataHost = "qa.propertydata.example", DataPathPrefix = "")]
    [IntentFilter(new[] { Intent.ActionView }, Categories = new[] { Intent.CategoryDefault, Intent.CategoryBrowsable }, DataScheme = "https", DataHost = "qa.propertydata.example", DataPathPrefix = "")]
    [IntentFilter(new[] { Intent.ActionView }, Categories = new[] { Intent.CategoryDefault, Intent.CategoryBrowsable }, DataScheme = "zendenix", DataHost = "qa.propertydata.example", DataPathPrefix = "")]
    [IntentFilter(new[] { Intent.ActionView }, Categories = new[] { Intent.CategoryDefault, Intent.CategoryBrowsable }, DataScheme = "http", DataHost = "qa2.propertydata.example", DataPathPrefix = "")]
    [IntentFilter(new[] { Intent.ActionView }, Categories = new[] { Intent.CategoryDefault, Intent.CategoryBrowsable }, DataScheme = "https", DataHost = "qa2.propertydata.example", DataPathPrefix = "")]
    [IntentFilter(new[] { Intent.ActionView }, Categories = new[] { Intent.CategoryDefault, Intent.CategoryBrowsable }, DataScheme = "zendenix", DataHost = "qa2.propertydata.example", DataPathPrefix = "")]
    [IntentFilter(new[] { Intent.ActionView }, Categories = new[] { Intent.CategoryDefault, Intent.CategoryBrowsable }, DataScheme = "http", DataHost = "qa-ext.propertydata.example", DataPathPrefix = "")]
    [IntentFilter(new[] { Intent.ActionView }, Categories = new[] { Intent.CategoryDefault, Intent.CategoryBrowsable }, DataScheme = "https", DataHost = "qa-ext.propertydata.example", DataPathPrefix = "")]
    [IntentFilter(new[] { Intent.ActionView }, Categories = new[] { Intent.CategoryDefault, Intent.CategoryBrowsable }, DataScheme = "zendenix", DataHost = "qa-ext.propertydata.example", DataPathPrefix = "")]
    [IntentFilter(new[] { Intent.ActionView }, Categories = new[] { Intent.CategoryDefault, Intent.CategoryBrowsable }, DataScheme = "http", DataHost = "int.propertydata.example", DataPathPrefix = "")]
    [IntentFilter(new[] { Intent.ActionView }, Categories = new[] { Intent.CategoryDefault, Intent.CategoryBrowsable }, DataScheme = "https", DataHost = "int.propertydata.example", DataPathPrefix = "")]
    [IntentFilter(new[] { Intent.ActionView }, Categories = new[] { Intent.CategoryDefault, Intent.CategoryBrowsable }, DataScheme = "zendenix", DataHost = "int.propertydata.example", DataPathPrefix = "")]
    [IntentFilter(new[] { Intent.ActionView }, Categories = new[] { Intent.CategoryDefault, Intent.CategoryBrowsable }, DataScheme = "http", DataHost = "int.propertydata.example", DataPathPrefix = "")]
    [IntentFilter(new[] { Intent.ActionView }, Categories = new[] { Intent.CategoryDefault, Intent.CategoryBrowsable }, DataScheme = "https", DataHost = "int.propertydata.example", DataPathPrefix = "")]
    [IntentFilter(new[] { Intent.ActionView }, Categories = new[] { Intent.CategoryDefault, Intent.CategoryBrowsable }, DataScheme = "zendenix", DataHost = "int.propertydata.example", DataPathPrefix = "")]
    [Activity(Name = "com.zendenix.mobile.droid.IntentActivity", Theme = "@android:style/Theme.Translucent.NoTitleBar", NoHistory = true)]
    public class IntentActivity : AccountActivityBase
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // The startup layout stays visible while the background token checks run, before any
            // redirect.
            SetContentView(Resource.Layout.StartupLayout);
            
            // A missing Intent.Data gives an empty string, which matches none of the checks and
            // falls through to RedirectToLogin. Because the link is lowercased here, the matching
            // ignores case, and the metadata parsers below also receive the lowercased link.
            var url = Intent.Data != null ? Intent.Data.ToString().ToLower() : "";
            if(url.Contains("/reset-password"))
            {
                ResetPassword(url);
            }
            else if (url.Contains("/create-account"))
            {
                CreateAccount(url);
            }
            else if (url.Contains("/report"))
            {
                ViewReport(url);
            }
            else if (url.Contains("/appshortcut") || url.Contains("/find") || url.Contains("summary.aspx") || url.Contains("/settings/") || url.Contains("/terms-of-use") || url.Contains("/privacy-policy") || url.Contains("/ca-policy"))
            {
                // "summary.aspx" is matched without a leading slash, so any link containing that
                // text anywhere takes the shortcut branch.
                AppShortcut();
            }
            else
            {
                // Also reached when the activity was started without any link data.
                RedirectToLogin();
            }
            var analyticsUrl = url.Contains("/reset-password") ? "/reset-password" : url.Contains("/create-account") ? "/create-account" : url;
            Analytics.Event(new AnalyticsEvent { Action = "Deep Link Viewed", Attributes = new System.Collections.Generic.Dictionary<string, string> { { "Url", analyticsUrl } } }, upload: true);
        }

        // Parses the token from the link, then checks it on a thread-pool task so the network call
        // does not block the UI thread.
        private void ResetPassword(string url)
        {
            var metadata = ResetPasswordIntegrationMetadata.Parse(url);
            Task.Run(async () =>
            {
                try
                {
                    var isValid = await DataService.Auth.IsPasswordResetTokenValid(metadata.Token);
                    // The redirect is marshalled back to the UI thread because it starts a new
                    // screen.
                    this.RunOnUi(() =>
                    {
                        if (isValid)
                        {
                            // A valid token is passed on to the new-password screen; an invalid
                            // one leads to the invalid-token screen.
                            RedirectToResetPasswordNewPassword(metadata.Token);
                        }
                        else
                        {
                            RedirectToResetPasswordInvalidToken();
                        }
                    });
                }
                catch(Exception ex)
                {
                    // If the token check throws, the error is processed, an error dialog is shown
                    // and the invalid-token screen is opened, so the user still moves on.
                    TaskActionsDroid.ProcessError(ex);
                    this.NotificationDialogBuilder().Error("There was an error validating the password reset token");
                    RedirectToResetPasswordInvalidToken();
                }
            }).LogExceptions();
        }

        // Fetches the member record behind the signup token off the UI thread. On success, it
        // pre-fills a four-step SignupContext and opens the signup flow.
        private void CreateAccount(string url)
        {
            var metadata = SignupIntegrationMetadata.Parse(url);
            Task.Run(async () =>
            {
                try
                {
                    var response = await DataService.Auth.GetNrdsMemberAsync(metadata.Token);
                    // A null response shows an error and returns without any redirect.
                    if(response == null)
                    {
                        this.NotificationDialogBuilder().Error("There was an error retrieving your NRDS member data from the signup token");
                        return;
                    }

                    this.RunOnUi(() =>
                    {
                        // There are three outcomes: Success fills the signup context, InvalidToken
                        // opens the invalid-token screen, and any other status is shown as a
                        // validation failure.
                        if(response.Status == AuthEnums.SignUpStatus.Success)
                        {
                            var nrdsMember = response.NrdsMember;
                            // Step1 and Step2 both copy the last name and email. NrdsId is turned
                            // into a string by interpolation. Step3 starts from the anonymous
                            // property mode and maps each org-agent entry into a ListingSource,
                            // keeping its preferred, valid and override flags. Step4 starts empty.
                            var signupContext = new SignupContext
                            {
                                Step1 = new SignupStep1Model
                                {
                                    LastName = nrdsMember.LastName,
                                    EmailAddress = nrdsMember.EmailAddress,
                                    NrdsId = $"{nrdsMember.NrdsId}",
                                },
                                Step2 = new SignupStep2Model
                                {
                                    Token = metadata.Token,
                                    FirstName = nrdsMember.FirstName,
                                    LastName = nrdsMember.LastName,
                                    EmailAddress = nrdsMember.EmailAddress,
                                },
                                Step3 = new SignupStep3Model { PreferredPropertyMode = AuthContext.AnonymousPropertyMode, ListingSources = nrdsMember.OrgAgentInfos.Select(oa => new ListingSource
                                {
                                    Organization = new ZENDENIX.Mobile.Shared.Sdk.OrgLookupViewModel { OrgId = oa.OrgId, Name = oa.OrgName, StatusType = oa.OrgStatusType },
                                    IsPreferred = oa.IsPreferred,
                                    IsAgentIdValid = oa.IsValid,
                                    IsAdminOverride = oa.IsAdminOverride,
                                    AgentId = oa.AgentId
                                } ).ToList() },
                                Step4 = new SignupStep4Model { },
                            };
                            RedirectToSignUp(signupContext);
                        }
                        else if(response.Status == AuthEnums.SignUpStatus.InvalidToken)
                        {
                            RedirectToSignUpInvalidToken();
                                
                        }
                        else
                        {
                            // The status description is both shown to the user and sent as the
                            // "Error Message" attribute of the failure event.
                            var errorMessage = response.Status.ToDescription();
                            this.NotificationDialogBuilder().ValidationFailure(errorMessage);
                            Analytics.Event(new AnalyticsEvent { Action = "Registration Failure", Attributes = new System.Collections.Generic.Dictionary<string, string> { { "Error Message", errorMessage } } }, upload: true);
                        }
                    });
                }
                catch(Exception ex)
                {
                    // Any exception, including one from the member lookup, ends on the
                    // invalid-token screen after the error dialog.
                    TaskActionsDroid.ProcessError(ex);
                    this.NotificationDialogBuilder().Error("There was an error retrieving your NRDS member data from the signup token");
                    RedirectToSignUpInvalidToken();
                }
            }).LogExceptions();
        }

        // Builds the report model from the parsed id and URL and stores it in the shared
        // PermissionRequestData before the permission check. When permission is missing, this
        // method returns without opening the report.
        private void ViewReport(string url)
        {
            var reportMetadata = ReportIntegrationMetadata.Parse(url);
            var reportViewModel = new ReportBaseViewModel { ReportId = reportMetadata.ReportId, ReportUrl = reportMetadata.ReportUrl };
            PermissionRequestData.Report = reportViewModel;
            // Checks for the storage write permission with request code 519 and asks for it if it
            // is missing; the answer comes back through HandlePermissionResult.
            var hasPermission = this.CheckPermissions(Manifest.Permission.WriteExternalStorage, 519, Resource.String.write_permission_message, requestPermissions: true);
            if(!hasPermission)
            {
                return;
            }

            // Finish is passed as the callback, so the activity closes once the report has been
            // handled.
            ReportHelper.ViewReport(reportViewModel, () => Finish());
        }

        // Forwards the incoming intent's integration metadata to the next screen. If a secure
        // activity is already active, the metadata goes to SecureActivity; otherwise it goes to
        // SplashActivity, the normal start path.
        private void AppShortcut()
        {
            if (ApplicationContext.Current.IsSecureActivityActive)
            {
                var intent = IntegrationIntentMetadataFactory.WithIntegrationMetadata(new Intent(this, typeof(SecureActivity)), Intent);
                // NewTask is set as the only flag on the intent sent to the already-active secure
                // screen.
                intent.SetFlags(ActivityFlags.NewTask);
                StartActivity(intent);
            }
            else
            {
                StartActivity(IntegrationIntentMetadataFactory.WithIntegrationMetadata(new Intent(this, typeof(SplashActivity)), Intent));
            }
        }

        // Finishes after every permission result, granted or not, and returns the base result
        // unchanged.
        protected override bool HandlePermissionResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
            var baseResult = base.HandlePermissionResult(requestCode, permissions, grantResults);
            Finish();
            return baseResult;
        }
    }
}
