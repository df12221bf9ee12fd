// Stand-in for Android.Nfc (Mono.Android): the app only imports the namespace; the stand-in device has no NFC.
namespace Android.Nfc
{
    public sealed partial class NfcAdapter : Java.Lang.Object
    {
        private NfcAdapter() { }
    }
}
