/*
 * Lockout screen reached through RedirectToLockedOut. It reads the email from the launching
 * intent, themes the background by the anonymous property mode, and logs an uploaded "Locked Out"
 * analytics event carrying that email. It then offers a reset-password redirect or a support call.
 */
using System.Collections.Generic;
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using ZENDENIX.Mobile.Shared;

namespace ZENDENIX.Mobile.Droid.Activities {

    /// <summary>
    /// NoHistory keeps this screen out of the back stack once the user leaves it.
    /// </summary>
    [Activity(Theme="@style/Theme.ZENDENIX.NoActionBar", NoHistory = true)]
    public class LockedOutActivity : AccountActivityBase {
        public const string EXTRA_EMAIL = "zendenix:email";

        string emailAddress;

        protected override void OnCreate(Bundle bundle) {
            this.analyticsView = "Locked Out";
            base.OnCreate(bundle);
            this.SetContentView(Resource.Layout.lockedout);

            // GetStringExtra yields null when the extra is absent. That null then flows into both
            // the analytics attribute and the reset-password redirect.
            this.emailAddress = this.Intent.GetStringExtra(EXTRA_EMAIL);

            this.FindViewById(Resource.Id.root_view).SetBackgroundResource(ApplicationTheme.Get(AuthContext.AnonymousPropertyMode).LoginBackgroundGradientDrawableId);
            this.SetupEvents();

            Analytics.Event(new AnalyticsEvent() { Action = "Locked Out", Attributes = new Dictionary<string, string> { { "EmailAddress", emailAddress } } }, upload: true);
        }

        private void SetupEvents() {
            this.FindViewById<TextView>(Resource.Id.reset_password).Click += delegate {
                this.RedirectToResetPasswordEmail(emailAddress);
            };

            this.FindViewById<ViewGroup>(Resource.Id.contact_customer_support).Click += delegate {
                ZENDENIXHelper.CallZENDENIX("Locked Out");
            };
        }
    }
}
