// Stand-in for Android.OS.Build, BuildVersionCodes and Environment (Mono.Android): the stand-in device's identity.
namespace Android.OS
{
    public enum BuildVersionCodes
    {
        Base = 1,
        IceCreamSandwich = 14,
        JellyBean = 16,
        Kitkat = 19,
        Lollipop = 21,
        LollipopMr1 = 22,
        M = 23,
        N = 24,
        NMr1 = 25,
        O = 26,
        OMr1 = 27,
        P = 28,
        Q = 29,
        R = 30,
        S = 31,
        Tiramisu = 33
    }

    public partial class Build : Java.Lang.Object
    {
        /// <summary>
        /// These are fixed on every run, and VERSION always gives release 13 and SDK 33. Android
        /// reports the running device's own build.
        /// </summary>
        public static string Manufacturer => "Zendenix";
        public static string Model => "Console Device";
        public static string Product => "console_device";
        public static string Brand => "zendenix";
        public static string Device => "console";

        public partial class VERSION : Java.Lang.Object
        {
            public static string Release => "13";
            public static BuildVersionCodes SdkInt => BuildVersionCodes.Tiramisu;
        }
    }

    public partial class Environment : Java.Lang.Object
    {
        public static string DirectoryDownloads => "Download";
        public static string DirectoryPictures => "Pictures";
        public static string DirectoryDcim => "DCIM";
        public static string DirectoryDocuments => "Documents";
    }
}
