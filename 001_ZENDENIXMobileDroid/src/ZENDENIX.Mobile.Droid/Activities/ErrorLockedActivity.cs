using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using ZENDENIX.Mobile.Shared;

namespace ZENDENIX.Mobile.Droid.Activities {

    [Activity(Label = "Oops",
        Theme = "@style/Theme.ZENDENIX.NoActionBar",
        NoHistory = true,
        WindowSoftInputMode = SoftInput.AdjustPan)]
    public class ErrorLockedActivity : AccountActivityBase {
        /// <summary>
        /// Intent extra key. OnCreate reads the value as an ErrorLockedArgs object.
        /// </summary>
        public const string EXTRA_LOCKED_ARGS = "zendenix:error_locked_args";

        /// <summary>
        /// Stays true until valid args arrive in the intent. It then suppresses the maintenance
        /// check so that check cannot overwrite the explicit page.
        /// </summary>
        private bool checkForMaintenanceMessages = true;

        protected override void OnCreate(Bundle bundle) {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.errorlocked);
            if (Intent.Extras != null) {
                var args = Intent.Extras.GetObject<ErrorLockedArgs>(EXTRA_LOCKED_ARGS);
                // Once we know exactly what kind of page we're showning, don't check for maintenance messages since it may override what we're trying to show specifically.
                if (args != null) {
                    checkForMaintenanceMessages = false;
                    SetupForm(args);
                }
            }
        }

        protected override void OnResume() {
            // Runs before base.OnResume, on every resume while no args were supplied.
            if (checkForMaintenanceMessages)
                CheckForMaintenanceMessages();
            base.OnResume();
        }

        private void CheckForMaintenanceMessages() {
            // Fundamentally, there are only 2 valid reasons that we would be in this activity. 
            // One for invalid app that needs updated, and two for a server maintenance message. 
            // If we are in maintenance message mode and the app needs updated, it will override and show the app update message.
            // If we are in app update mode and there is a maintenance message, it will override and show the maintenance message.
            // If we aren't in maintenance mode and the app doesn't need updated, we will redirect home.
            var cts = new CancellationTokenSource();
            TaskActionsDroid.LogExceptions(Task.Run(async () => {
                await MaintenanceMessageHelper.CheckForBlockingMessages(
                    showMessage: message => SetupForm(message),
                    closeLockedScreen: () => {
                        // We only want to proceed to the next screen if we don't have any cached users. 
                        // If we have cached users, we want to let the user log back in to get back to the app.
                        // This prevents true maintenance from being a barrier to getting to the app and back out into the case of false positive.
                        if (AuthContext.IsAccessTokenExpired)
                            this.RedirectToLogin();
                        else
                            this.RedirectToHome();
                    }, 
                    cts: cts);
            }, cts.Token));
        }

        /// <summary>
        /// Maps a maintenance message onto the args form. An available app update switches the
        /// title to the update text.
        /// </summary>
        private void SetupForm(MaintenanceMessageView message) => SetupForm(new ErrorLockedArgs() {
            Title = message.IsAppUpdateAvailable ? "Update the ZENDENIX app" : "Maintenance Message",
            Description = message.Message,
            IsAppUpdateAvailable = message.IsAppUpdateAvailable
        });

        private void SetupForm(ErrorLockedArgs args) {
            if (args != null) {
                FindViewById<TextView>(Resource.Id.error_title).OverrideTextWithOptional(args.Title);
                FindViewById<TextView>(Resource.Id.error_body).OverrideTextWithOptional(args.Description);
                if (args.IsAppUpdateAvailable) {
                    var button = FindViewById<Button>(Resource.Id.error_button);
                    button.Visibility = ViewStates.Visible;
                    button.Click += (sender, e) => {
                        // If the Play Store cannot be opened, the warning is shown through
                        // ApplicationContext.Activity.
                        if(!IntentHelper.TryOpenPlayStore())
                            ApplicationContext.Activity.NotificationDialogBuilder().Warning("Unable to open Play Store for update.", ToastLength.Short);
                    };
                } else {
                    Button errorButton = FindViewById<Button>(Resource.Id.error_button);
                    errorButton.Visibility = ViewStates.Gone;
                }
                // The call link is wired in both branches, whether or not the update button is
                // shown.
                FindViewById<TextView>(Resource.Id.view_zendenix).Click += (sender, e) => {
                    ZENDENIXHelper.CallZENDENIX("Error Locked Out"); 
                };
            }
        }
    }

    /// <summary>
    /// Passed through intent extras under EXTRA_LOCKED_ARGS. Title and Description are given to
    /// OverrideTextWithOptional.
    /// </summary>
    public class ErrorLockedArgs {
        public bool IsAppUpdateAvailable { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
    }
}
