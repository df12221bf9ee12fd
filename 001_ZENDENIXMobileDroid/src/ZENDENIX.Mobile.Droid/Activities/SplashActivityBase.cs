/*
 * Shows a splash screen with an optional co-brand logo and the build text. NoHistory keeps it out
 * of the back stack. An optional "Delay" extra in seconds makes it close itself after that time.
 */
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;
using ZENDENIX.Mobile.Shared;

namespace ZENDENIX.Mobile.Droid.Activities
{
    [Activity(Theme = "@style/Theme.ZENDENIX.NoActionBar", NoHistory = true)]
    public class SplashActivityBase : AccountActivityBase
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            SetContentView(Resource.Layout.SplashView);

            DisplayLogoPreferredFullSizeUrl();
            DisplayBuild();

            // Without the extra, the splash stays until the user leaves it. With "Delay" set to 3,
            // it finishes after 3000 milliseconds.
            if (Intent.HasExtra("Delay"))
            {
                var delayInSeconds = Intent.GetIntExtra("Delay", 0);

                this.RunOnUiAfterDelay(() =>
                {
                    // Dismiss modal
                    Finish();

                }, delayInSeconds * 1000);
            }
        }

        private void DisplayLogoPreferredFullSizeUrl()
        {
            var profile = AuthContext.Profile;
            // A missing profile or co-brand yields null here, so the logo and loading text keep
            // their layout visibility.
            var url = profile?.CoBrand?.LogoPreferredFullSizeUrl;
            if (!string.IsNullOrEmpty(url))
            {
                var logoImageView = FindViewById<CachedImageView>(Resource.Id.CoBrandLogo);
                var loadingView = FindViewById<TextView>(Resource.Id.LoadingText);
                logoImageView.SetUrl(url, null, null, false);
                logoImageView.Visibility = ViewStates.Visible;
                loadingView.Visibility = ViewStates.Visible;
            }

            // Sets the frame background from the current theme whether or not a logo URL exists.
            FindViewById(Resource.Id.CoBrandLogoFrame).SetBackgroundColor(ApplicationTheme.Current.SplashBackgroundColorId);
        }

        private void DisplayBuild()
        {
            // Shows the build string from PackageHelper in the BuildInformation text view.
            var buildInformation = PackageHelper.BuildInformation;
            FindViewById<TextView>(Resource.Id.BuildInformation).Text = buildInformation;
        }
    }
}
