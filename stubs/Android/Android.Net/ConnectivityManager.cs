// Stand-in for Android.Net.ConnectivityManager and NetworkInfo (Mono.Android).
// The stand-in device is on one network: this machine's (see Xamarin.Android.Net.AndroidMessageHandler).
namespace Android.Net
{
    public partial class ConnectivityManager : Java.Lang.Object
    {
        public ConnectivityManager() { }

        // Off (the Device's --offline): no Wi-Fi, no mobile data, so no active network.
        public static bool Connected { get; set; } = true;

        public virtual NetworkInfo ActiveNetworkInfo => Connected ? new NetworkInfo() : null;
    }

    public partial class NetworkInfo : Java.Lang.Object
    {
        internal NetworkInfo() { }

        /// <summary>
        /// Fixed true; Android reports live state.
        /// </summary>
        public bool IsConnectedOrConnecting => true;
    }
}
