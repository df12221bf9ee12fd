/*
 * Connects the shared maintenance message checks to the Android UI. CheckForMessages passes the
 * platform and the app's version code to the shared utility, along with two callbacks. One
 * callback builds and shows a dialog for a message; the other opens the locked error screen and
 * finishes the current activity. CheckForBlockingMessages awaits the shared blocking check and
 * moves both of its callbacks onto the UI thread before calling the caller's delegates.
 */
using System.Threading;
using System.Threading.Tasks;

using ZENDENIX.Mobile.Droid.Activities;
using ZENDENIX.Mobile.Shared;
using ZENDENIX.Mobile.Shared.Sdk;

namespace ZENDENIX.Mobile.Droid
{
    public static class MaintenanceMessageHelper
    {
        public static void CheckForMessages(CancellationTokenSource cts = null)
        {
            // The version code is sent as a string; the shared utility decides which callback runs
            // and when.
            MaintenanceMessageUtilities.CheckForMessages(MobileDevicePlatform.Android,
                                                         PackageHelper.VersionCode.ToString(),
                                                         message => {
                                                             var args = new NotificationArgs();
                                                             // An update message gets its own positive button
                                                             // label and a negative button. Other messages keep
                                                             // the default positive label and show no negative
                                                             // button.
                                                             if (message.IsAppUpdateAvailable)
                                                             {
                                                                 args.PositiveButtonText = "Upgrade Now";
                                                             }
                                                             args.PositiveAction = () => {
                                                                 // The positive action only tries to open the store
                                                                 // when an update is available, and shows a warning
                                                                 // if that fails. For a plain maintenance message it
                                                                 // does nothing else.
                                                                 if (message.IsAppUpdateAvailable && !IntentHelper.TryOpenPlayStore())
                                                                 {
                                                                     ApplicationContext.Activity.NotificationDialogBuilder().Warning("Unable to open Play Store for update.");
                                                                 }
                                                             };
                                                             args.Title = message.IsAppUpdateAvailable ? "Update the ZENDENIX app" : "Maintenance Message";
                                                             args.Message = message.Message;
                                                             args.PositiveButtonStyle = NotificationArgs.ButtonStyle.RedWithWhiteText;
                                                             if (message.IsAppUpdateAvailable)
                                                             {
                                                                 args.NegativeButtonText = "Do it later";
                                                             }
                                                             else
                                                             {
                                                                 args.HideNegativeButton = true;
                                                             }

                                                             ApplicationContext.Activity.CustomDialogBuilder().Show(args);
                                                         },
                                                         messages => {
                                                             var activity = ApplicationContext.Activity;
                                                             // Finishing the current activity removes it from the
                                                             // back stack, so the user cannot go back to it from
                                                             // the locked screen.
                                                             activity.StartActivity(typeof(ErrorLockedActivity));
                                                             activity.Finish();
                                                         },
                                                         cts);
        }

        /// <summary>
        /// Each callback is posted to the current activity's UI thread, so showMessage and
        /// closeLockedScreen can work with views directly.
        /// </summary>
        public static async Task CheckForBlockingMessages(System.Action<MaintenanceMessageView> showMessage, System.Action closeLockedScreen, CancellationTokenSource cts = null)
        {
            await MaintenanceMessageUtilities.CheckForBlockingMessages(MobileDevicePlatform.Android,
                                                                 PackageHelper.VersionCode.ToString(),
                                                                 message => {
                                                                     ApplicationContext.Activity.RunOnUi(() => showMessage(message));
                                                                 },
                                                                 () => {
                                                                     ApplicationContext.Activity.RunOnUi(() => closeLockedScreen());
                                                                 },
                                                                 cts);
        }
    }
}
