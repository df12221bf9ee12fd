using Android.App;
using Android.Content;
using Android.OS;
using Android.Widget;
using ZENDENIX.Mobile.Droid.Adapters;
using static ZENDENIX.Mobile.Droid.Adapters.LegalViewBuilder;

namespace ZENDENIX.Mobile.Droid.Activities
{
    [Activity(Theme = "@android:style/Theme.Holo.Light.NoActionBar")]
    [IntentFilter(new[] { Intent.ActionView }, Categories = new[] { Intent.CategoryDefault }, DataHost = "settings.text", DataScheme = "com.zendenix.mobile.droid")]
    public class SettingsLegalActivity : ActivityBase
    {
        // Key of an int extra that selects the starting tab; link intents without it open tab 0.
        public static string EXTRA_VISIBLE_TAB = "zendenix:settings_legal_visible_tab";

        private LegalViewBuilder legalViewBuilder;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            SetContentView(Resource.Layout.SettingsLegalActivity);

            FindViewById<TextView>(Resource.Id.ActionBarTitle).Text = "Legal";

            int index = Intent.GetIntExtra(EXTRA_VISIBLE_TAB, 0);

            legalViewBuilder = new LegalViewBuilder();
            // The builder must create its views from the content view before Populate can fill the
            // chosen tab.
            legalViewBuilder.Create(ContentView, true);
            legalViewBuilder.Populate(index);

            SetupEvents();
        }

        private void SetupEvents()
        {
            // Back Button
            FindViewById<ImageButton>(Resource.Id.ActionBarBackImage).Click += delegate
            {
                // Close activity
                Finish();
            };
        }

        protected override void OnDestroy()
        {
            // Disposes the builder before base teardown, pairing with its creation in OnCreate.
            legalViewBuilder.Dispose();

            base.OnDestroy();
        }
    }
}
