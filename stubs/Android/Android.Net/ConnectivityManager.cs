// Stand-in for Android.Net.ConnectivityManager and NetworkInfo (Mono.Android).
// The stand-in device is on one network: this machine's (see Xamarin.Android.Net.AndroidMessageHandler).
namespace Android.Net
{
    public enum ConnectivityType
    {
        Mobile = 0,
        Wifi = 1,
    }

    public partial class ConnectivityManager : Java.Lang.Object
    {
        public ConnectivityManager() { }

        public virtual NetworkInfo ActiveNetworkInfo { get; } = new NetworkInfo(ConnectivityType.Wifi, "WIFI");
    }

    public partial class NetworkInfo : Java.Lang.Object
    {
        internal NetworkInfo(ConnectivityType type, string typeName)
        {
            Type = type;
            TypeName = typeName;
        }

        public ConnectivityType Type { get; }
        public string TypeName { get; }
        public bool IsConnected => true;
        public bool IsConnectedOrConnecting => true;
        public bool IsAvailable => true;
    }
}
