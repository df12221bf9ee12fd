// Stand-in for Android.Text.Method movement and transformation methods (Mono.Android).
using Android.Views;
using Java.Lang;

namespace Android.Text.Method
{
    public partial interface IMovementMethod : Android.Runtime.IJavaObject
    {
    }

    public partial interface ITransformationMethod : Android.Runtime.IJavaObject
    {
        ICharSequence GetTransformationFormatted(ICharSequence source, View view);
    }

    public partial class BaseMovementMethod : Java.Lang.Object, IMovementMethod
    {
    }

    public partial class ScrollingMovementMethod : BaseMovementMethod
    {
    }

    public partial class LinkMovementMethod : ScrollingMovementMethod
    {
        private static LinkMovementMethod instance;

        public static IMovementMethod Instance => instance ?? (instance = new LinkMovementMethod());
    }

    // What the user sees of a password field: one dot a character.
    public partial class PasswordTransformationMethod : Java.Lang.Object, ITransformationMethod
    {
        private static PasswordTransformationMethod instance;

        public static PasswordTransformationMethod Instance => instance ?? (instance = new PasswordTransformationMethod());

        public ICharSequence GetTransformationFormatted(ICharSequence source, View view)
        {
            // This returns dots copied once, at call time. Android's result follows later edits of
            // the source and can briefly show the last typed character.
            return source == null ? null : new Java.Lang.String(new string('\u2022', source.Length()));
        }
    }

    public partial class HideReturnsTransformationMethod : Java.Lang.Object, ITransformationMethod
    {
        private static HideReturnsTransformationMethod instance;

        public static HideReturnsTransformationMethod Instance => instance ?? (instance = new HideReturnsTransformationMethod());

        public ICharSequence GetTransformationFormatted(ICharSequence source, View view)
        {
            return source == null ? null : new Java.Lang.String(source.ToString().Replace('\r', '\uFEFF'));
        }
    }
}
