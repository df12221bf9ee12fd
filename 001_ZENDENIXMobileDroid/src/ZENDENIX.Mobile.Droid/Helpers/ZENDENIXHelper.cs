/*
 * Starts a phone call or an email to the fixed support contact, then records an analytics event
 * tagged with the calling screen and the contact method.
 */
using System.Collections.Generic;

using ZENDENIX.Mobile.Droid.Activities;
using ZENDENIX.Mobile.Shared;

namespace ZENDENIX.Mobile.Droid
{
    public static class ZENDENIXHelper
    {
        public static void CallZENDENIX(string screen)
        {
            CallHelper.Call("5550100123");

            var analytics = ServiceLocator.Get<IAnalyticsService>();
            analytics.Event(new AnalyticsEvent
            {
                Action = "ZENDENIX Contacted",
                Attributes = new Dictionary<string, string> {
                    { "Screen", screen },
                    { "Method", "Phone" }
                }
            });
        }

        public static void EmailZENDENIX(string screen)
        {
            var activity = ApplicationContext.Activity;

            // When no app can handle the email intent, a warning is shown; the analytics event
            // below is sent either way.
            if (!activity.TryLaunchIntent(IntentHelper.CreateEmailIntent(new[] { "support@helpdesk.example" }, "ZENDENIX Mobile", string.Empty)))
            {
                activity.NotificationDialogBuilder().Warning(activity.Resources.GetString(Resource.String.email_not_supported));
            }

            var analytics = ServiceLocator.Get<IAnalyticsService>();
            analytics.Event(new AnalyticsEvent
            {
                Action = "ZENDENIX Contacted",
                Attributes = new Dictionary<string, string> {
                    { "Screen", screen },
                    { "Method", "Email" }
                }
            });
        }
    }
}
