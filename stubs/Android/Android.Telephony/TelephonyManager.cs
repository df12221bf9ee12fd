// Stand-in for Android.Telephony.TelephonyManager (Mono.Android): the phone service; the app only imports the namespace.
namespace Android.Telephony
{
    public partial class TelephonyManager : Java.Lang.Object
    {
        public TelephonyManager() { }
    }
}
