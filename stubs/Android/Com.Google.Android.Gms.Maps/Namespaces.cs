// Stand-in for the Com.Google.Android.Gms.Maps and .Model namespaces of the Play Services maps binding:
// the app imports them but names no type from them (the types it uses live in Android.Gms.Maps).
namespace Com.Google.Android.Gms.Maps
{
    public static partial class JavaPackage
    {
        public const string Name = "com.google.android.gms.maps";
    }
}

namespace Com.Google.Android.Gms.Maps.Model
{
    public static partial class JavaPackage
    {
        public const string Name = "com.google.android.gms.maps.model";
    }
}
