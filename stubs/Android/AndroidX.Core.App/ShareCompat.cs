// Stand-in for AndroidX.Core.App.ShareCompat (Xamarin.AndroidX.Core): builds a share (ACTION_SEND) intent.
using Android.App;
using Android.Content;

namespace AndroidX.Core.App
{
    public partial class ShareCompat : Java.Lang.Object
    {
        public partial class IntentBuilder : Java.Lang.Object
        {
            private readonly Intent intent = new Intent(Intent.ActionSend);
            private string chooserTitle;

            private IntentBuilder()
            {
            }

            /// <summary>
            /// The activity is ignored here, so the intent lacks the calling package and calling
            /// activity extras that the AndroidX builder adds from it.
            /// </summary>
            public static IntentBuilder From(Activity launchingActivity)
            {
                return new IntentBuilder();
            }

            public Intent Intent => intent;

            public IntentBuilder SetType(string mimeType)
            {
                intent.SetType(mimeType);
                return this;
            }

            public IntentBuilder SetSubject(string subject)
            {
                intent.PutExtra(Intent.ExtraSubject, subject);
                return this;
            }

            public IntentBuilder SetText(string text)
            {
                intent.PutExtra(Intent.ExtraText, text);
                return this;
            }

            public IntentBuilder SetStream(Android.Net.Uri streamUri)
            {
                intent.PutExtra(Intent.ExtraStream, streamUri);
                return this;
            }

            public IntentBuilder SetChooserTitle(string title)
            {
                chooserTitle = title;
                return this;
            }

            public Intent CreateChooserIntent()
            {
                return Intent.CreateChooser(intent, chooserTitle);
            }
        }
    }
}
