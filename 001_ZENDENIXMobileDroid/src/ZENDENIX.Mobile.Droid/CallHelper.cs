/*
 * Places phone calls. Call first asks the current activity for the call-phone permission. When
 * that check passes right away, it launches the dial intent built by CreateCallIntent, and it
 * falls back to a warning notification when no app accepts the intent.
 */
using System;
using Android.Content;
using ZENDENIX.Mobile.Droid.Activities;

namespace ZENDENIX.Mobile.Droid
{
    public static class CallHelper
    {
        /// <summary>
        /// Uses a fixed sample number only to ask whether any installed app handles a dial intent;
        /// the number is never called.
        /// </summary>
        public static bool IsCallAvailable => IntentHelper.IsIntentSupported(CreateCallIntent("5555550100"));

        public static void Call(string phoneNumber)
        {
            PermissionRequestData.PhoneNumber = phoneNumber;

            if (!ApplicationContext.Activity.CheckPermissions(Android.Manifest.Permission.CallPhone, 511, Resource.String.callPhonePermissionMessage))
                return;

            CallAfterPermissionsCheck(phoneNumber);
        }

        public static void CallAfterPermissionsCheck(string phoneNumber)
        {
            ActivityBase currentActivity = ApplicationContext.Activity;
            if (currentActivity.TryLaunchIntent(CreateCallIntent(phoneNumber)))
                return;

            currentActivity.NotificationDialogBuilder().Warning(currentActivity.Resources.GetString(Resource.String.unableToCall));
        }

        public static Intent CreateCallIntent(string phoneNumber)
        {
            var uri = Android.Net.Uri.Parse("tel:" + phoneNumber.Trim());

            var intent = new Intent(Intent.ActionDial, uri);
            intent.SetFlags(ActivityFlags.ClearTop);

            return intent;
        }
    }
}
