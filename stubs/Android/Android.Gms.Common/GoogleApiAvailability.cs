// Stand-in for Android.Gms.Common.GoogleApiAvailability and ConnectionResult (Xamarin.GooglePlayServices.Base):
// Play Services are always present.
using Android.App;
using Android.Content;

namespace Android.Gms.Common
{
    public partial class ConnectionResult : Java.Lang.Object
    {
        public const int Success = 0;
        public const int ServiceMissing = 1;
    }

    public partial class GoogleApiAvailability : Java.Lang.Object
    {
        public static GoogleApiAvailability Instance { get; } = new GoogleApiAvailability();

        /// <summary>
        /// This stub always answers Success, whatever the device. Android reports the real state of
        /// Play services.
        /// </summary>
        public virtual int IsGooglePlayServicesAvailable(Context context) => ConnectionResult.Success;

        public virtual bool IsUserResolvableError(int errorCode) => false;

        // Android answers null when there is no error to show.
        public virtual Dialog GetErrorDialog(Activity activity, int errorCode, int requestCode)
        {
            if (errorCode == ConnectionResult.Success)
            {
                return null;
            }
            var dialog = new Dialog(activity);
            dialog.SetTitle("Google Play services error " + errorCode);
            return dialog;
        }
    }
}
