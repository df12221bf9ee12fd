// Stand-in for Android.Widget.Toast (Mono.Android): a shown toast is kept as the last one for the host to print.
using System;
using Android.Content;

namespace Android.Widget
{
    public enum ToastLength
    {
        Short = 0,
        Long = 1
    }

    public partial class Toast : Java.Lang.Object
    {
        // Raised when a toast is shown (the host prints it).
        public static event Action<Toast> Shown;

        public Toast(Context context)
        {
            Context = context;
        }

        public static Toast LastShown { get; private set; }

        public Context Context { get; }
        public string Text { get; private set; }
        public ToastLength Duration { get; set; }

        public static Toast MakeText(Context context, string text, ToastLength duration)
        {
            return new Toast(context) { Text = text, Duration = duration };
        }

        public static Toast MakeText(Context context, int resId, ToastLength duration)
        {
            return MakeText(context, context.GetString(resId), duration);
        }

        public static Toast MakeText(Context context, Java.Lang.ICharSequence text, ToastLength duration)
        {
            return MakeText(context, text?.ToString(), duration);
        }

        public void SetText(string text)
        {
            Text = text;
        }

        /// <summary>
        /// Nothing appears and nothing is queued, unlike Android, where toasts are queued and shown
        /// one after another.
        /// </summary>
        public virtual void Show()
        {
            LastShown = this;
            Shown?.Invoke(this);
        }

        public virtual void Cancel()
        {
            if (LastShown == this)
            {
                LastShown = null;
            }
        }
    }
}
