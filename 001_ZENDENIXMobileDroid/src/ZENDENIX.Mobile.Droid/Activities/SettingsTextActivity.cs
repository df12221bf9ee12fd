/*
 * Shows a title and an HTML-formatted body passed as intent extras, with tappable links, and
 * closes on the back button. OnCreate reads both extras, renders the body through ToHtml and
 * enables link handling. It then wires the button and records an Info Viewed analytics event
 * carrying the title.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Text;
using Android.Text.Method;
using Android.Text.Style;
using Android.Util;
using Android.Views;
using Android.Widget;

using System.Collections.Generic;
using System;
using ZENDENIX.Mobile.Shared.Sdk;
using ZENDENIX.Mobile.Shared;

namespace ZENDENIX.Mobile.Droid.Activities
{
    /// <summary>
    /// Displays information from settings hyperlink
    /// </summary>
    [IntentFilter(new[] { Android.Content.Intent.ActionView }, Categories = new[] { Android.Content.Intent.CategoryDefault }, DataHost = "settings.text", DataScheme = "com.zendenix.mobile.droid")]
    [Activity(Theme = "@android:style/Theme.Holo.Light.NoActionBar", Exported = false)]
    public class SettingsTextActivity : ActivityBase
    {
        // The launching intent must put the title and body under these keys.
        public static string EXTRA_TITLE = "zendenix:settings_text_title";
        public static string EXTRA_TEXT = "zendenix:settings_text";

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.SettingsText);
            var title = Intent.GetStringExtra(EXTRA_TITLE);
            var text = Intent.GetStringExtra(EXTRA_TEXT);
            //display as html
            FindViewById<TextView>(Resource.Id.textViewTitle).Text = title;
            var textView = FindViewById<TextView>(Resource.Id.textViewText);
            textView.TextFormatted = text.ToHtml();
            // Clickable together with LinkMovementMethod lets taps on link spans in the formatted
            // text open their targets.
            textView.Clickable = true;
            textView.MovementMethod = Android.Text.Method.LinkMovementMethod.Instance;
            textView.StripUnderlinesFromLinks();
            SetupEvents();
            //log analytics
            Analytics.Event(new AnalyticsEvent { Action = "Info Viewed", Attributes = new Dictionary<string, string> { { "Title", title } } }, true);
        }

        private void SetupEvents()
        {
            FindViewById<ImageButton>(Resource.Id.buttonBack).Click += (senderb, eb) =>
            {
                // Closes this screen and returns to whichever activity launched it.
                Finish();
            };
        }
        
    }
}
