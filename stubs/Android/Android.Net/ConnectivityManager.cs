// Stand-in for Android.Net.ConnectivityManager and NetworkInfo (Mono.Android).
// The stand-in device is on one network: this machine's (see Xamarin.Android.Net.AndroidMessageHandler).
namespace Android.Net
{
    public partial class ConnectivityManager : Java.Lang.Object
    {
        public ConnectivityManager() { }

        public virtual NetworkInfo ActiveNetworkInfo { get; } = new NetworkInfo();
    }

    public partial class NetworkInfo : Java.Lang.Object
    {
        internal NetworkInfo() { }

        public bool IsConnectedOrConnecting => true;
    }
}
