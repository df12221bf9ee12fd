/*
 * Shows a loading dialog with a message in the loading_message_dialog layout and returns it so the
 * caller can close it later. The overloads supply "Loading..." when no message is given. The full
 * overload builds a DialogBase, attaches the base class lifetime handlers and shows it.
 */
using System.Threading;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Views;
using Android.Widget;
using ZENDENIX.Mobile.Droid.Activities;

namespace ZENDENIX.Mobile.Droid
{
    public class LoadingDialogBuilder : DialogBuilderBase
    {
        public LoadingDialogBuilder(Activity context) : base(context) { }

        public Dialog Show(string message = "")
        {
            return Show(string.IsNullOrEmpty(message) ? "Loading..." : message, null);
        }

        public Dialog Show(CancellationTokenSource cancellationTokenSource)
        {
            return Show("Loading...", cancellationTokenSource);
        }

        public Dialog Show(string message, CancellationTokenSource cancellationTokenSource, System.Action cancelAction = null)
        {
            // Returns null when neither the builder nor the app has an activity, so callers must
            // be ready for a null dialog.
            if (this.context == null)
            {
                this.context = ApplicationContext.Activity;

                if (this.context == null)
                    return null;
            }

            View view = ((LayoutInflater)this.context.GetSystemService(Context.LayoutInflaterService)).Inflate(Resource.Layout.loading_message_dialog, null);

            view.FindViewById<RelativeLayout>(Resource.Id.rootContainer)
                .SetBackgroundResource(Resource.Drawable.msg_corners);

            TextView loadingMessage = view.FindViewById<TextView>(Resource.Id.loadingDialogMessage);
            loadingMessage.Text = message;

            DialogBase dialog = new DialogBase(context, new DialogLifetimeListener(), 0);
            dialog.RequestWindowFeature(Window.FeatureNoTitle);
            dialog.SetContentView(view);
            dialog.Window.SetBackgroundDrawable(new ColorDrawable(Color.Transparent));
            AttachEventHandlers(dialog);

            // The user can cancel only when a token source is supplied; cancelling then signals
            // the token first and runs cancelAction after. Without a token source, the dialog
            // stays until the caller dismisses it.
            var cancelable = cancellationTokenSource != null;
            dialog.SetCancelable(cancelable);
            if (cancelable)
                dialog.SetOnCancelListener(new TaskTokenCancelListener(() =>
                {
                    cancellationTokenSource.Cancel();
                    cancelAction?.Invoke();
                }));

            ShowDialog(dialog);

            return dialog;
        }
    }
}
