// Stand-in for Android.Manifest (Mono.Android): the names of the permissions the app asks for.
namespace Android
{
    public sealed partial class Manifest : Java.Lang.Object
    {
        public sealed partial class Permission : Java.Lang.Object
        {
            public const string AccessFineLocation = "android.permission.ACCESS_FINE_LOCATION";
            public const string CallPhone = "android.permission.CALL_PHONE";
            public const string Camera = "android.permission.CAMERA";
            public const string ReadContacts = "android.permission.READ_CONTACTS";
            public const string RecordAudio = "android.permission.RECORD_AUDIO";
            public const string WriteContacts = "android.permission.WRITE_CONTACTS";
            public const string WriteExternalStorage = "android.permission.WRITE_EXTERNAL_STORAGE";
        }
    }
}
