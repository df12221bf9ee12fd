using System;
using Android.Content;
using Android.Content.PM;
using Android.Provider;

namespace ZENDENIX.Mobile.Droid
{
    public static class IntentHelper
    {
        /// <summary>
        /// An intent that opens the user's mail app on a new message.
        /// </summary>
        public static Intent CreateEmailIntent(string[] recipients, string subject, string body)
        {
            // SENDTO with a bare mailto: URI limits the choice to email apps.
            var intent = new Intent(Intent.ActionSendto, Android.Net.Uri.Parse("mailto:"));
            intent.PutExtra(Intent.ExtraEmail, recipients);
            intent.PutExtra(Intent.ExtraSubject, subject);
            intent.PutExtra(Intent.ExtraText, body);
            return intent;
        }

        /// <summary>
        /// Opens the app's page in the Play Store app, else in the browser. False when neither could be opened.
        /// </summary>
        public static bool TryOpenPlayStore()
        {
            var activity = ApplicationContext.Activity;
            var packageName = Application.Context.PackageName;

            // The market: scheme needs the Play Store app. The https link is tried only if that
            // launch fails.
            return activity.TryLaunchIntent(new Intent(Intent.ActionView, Android.Net.Uri.Parse("market://details?id=" + packageName)))
                || activity.TryLaunchIntent(new Intent(Intent.ActionView, Android.Net.Uri.Parse("https://play.google.com/store/apps/details?id=" + packageName)));
        }

        /// <summary>
        /// True when an app on the device can handle the intent.
        /// </summary>
        public static bool IsIntentSupported(Intent intent)
        {
            // MatchDefaultOnly counts only activities in the default category, the ones
            // startActivity can pick.
            var activities = Application.Context.PackageManager.QueryIntentActivities(intent, PackageInfoFlags.MatchDefaultOnly);
            return activities != null && activities.Count > 0;
        }

        /// <summary>
        /// Opens the user's calendar app on a new event, filled in.
        /// </summary>
        public static void AddToCalendar(DateTime start, DateTime end, string title, string description, string location)
        {
            var intent = new Intent(Intent.ActionInsert);
            intent.SetData(CalendarContract.Events.ContentUri);
            // Calendar extras take milliseconds since the Unix epoch, in UTC.
            intent.PutExtra(CalendarContract.ExtraEventBeginTime, ToEpochMilliseconds(start));
            intent.PutExtra(CalendarContract.ExtraEventEndTime, ToEpochMilliseconds(end));
            intent.PutExtra(CalendarContract.Events.InterfaceConsts.Title, title);
            intent.PutExtra(CalendarContract.Events.InterfaceConsts.Description, description);
            intent.PutExtra(CalendarContract.Events.InterfaceConsts.EventLocation, location);

            var activity = ApplicationContext.Activity;
            if (!activity.TryLaunchIntent(intent))
            {
                activity.NotificationDialogBuilder().Warning("No calendar app was found to add the event to.");
            }
        }

        private static long ToEpochMilliseconds(DateTime value)
        {
            // ToUniversalTime treats an Unspecified kind as local time. One second after the epoch
            // gives 1000.
            return new DateTimeOffset(value.ToUniversalTime()).ToUnixTimeMilliseconds();
        }
    }
}
