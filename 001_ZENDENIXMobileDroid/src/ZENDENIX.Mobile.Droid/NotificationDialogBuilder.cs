/*
 * Shows short notifications through CustomNotification with a chosen background, icon and message.
 * Ok, Warning, Error and ValidationFailure each pick a fixed pairing and forward to Notify. Ok
 * uses the msg_corners background, while Warning and Error use warn_msg_corners with their own
 * icons. Only one Ok overload passes a help message; every other path passes none.
 */
using Android.App;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;
using ZENDENIX.Mobile.Droid.Activities;

namespace ZENDENIX.Mobile.Droid
{
    public class NotificationDialogBuilder : DialogBuilderBase
    {
        public NotificationDialogBuilder(Activity context) : base(context) { }

        /// <summary>
        /// The caller picks the icon here, while the background stays the normal one.
        /// </summary>
        public void Ok(int imageResourceId, int messageResourceId, ToastLength length = ToastLength.Short)
        {
            this.Notify(Resource.Drawable.msg_corners, imageResourceId, messageResourceId, length);
        }

        public void Ok(int imageResourceId, string message, ToastLength length = ToastLength.Short)
        {
            this.Notify(Resource.Drawable.msg_corners, imageResourceId, message, length: length);
        }

        public void Ok(int imageResourceId, string message, string helpMessage, ToastLength length = ToastLength.Short)
        {
            this.Notify(Resource.Drawable.msg_corners, imageResourceId, message, helpMessage, length);
        }

        public void Ok(string message, ToastLength length = ToastLength.Short)
        {
            this.Notify(Resource.Drawable.msg_corners, Resource.Drawable.response_ok, message, length: length);
        }

        public void Warning(int messageResourceId, ToastLength length = ToastLength.Short)
        {
            this.Notify(Resource.Drawable.warn_msg_corners, Resource.Drawable.response_warning, messageResourceId, length);
        }

        public void Warning(string message, ToastLength length = ToastLength.Short)
        {
            this.Notify(Resource.Drawable.warn_msg_corners, Resource.Drawable.response_warning, message, length: length);
        }

        public void Error(string message, ToastLength length = ToastLength.Short)
        {
            this.Notify(Resource.Drawable.warn_msg_corners, Resource.Drawable.response_error, message, length: length);
        }

        public void Error(int messageResourceId, ToastLength length = ToastLength.Short)
        {
            Notify(Resource.Drawable.warn_msg_corners, Resource.Drawable.response_error, messageResourceId, length);
        }

        /// <summary>
        /// Has its own name for validation messages but shows exactly the same notification as
        /// Warning.
        /// </summary>
        public void ValidationFailure(string message, ToastLength length = ToastLength.Short)
        {
            this.Warning(message, length);
        }

        public void Notify(int backgroundResourceId, int imageResourceId, int messageResourceId, ToastLength length = ToastLength.Short)
        {
            // The resource text is looked up on the calling thread with the builder's context,
            // before the work is handed to RunOnUi.
            var message = this.context.Resources.GetText(messageResourceId);
            Notify(backgroundResourceId, imageResourceId, message, length: length);
        }

        public void Notify(int backgroundResourceId, int imageResourceId, string message, string helpMessage = null, ToastLength length = ToastLength.Short)
        {
            // Builds a new CustomNotification on every call; the ToastLength becomes its Duration
            // and defaults to Short.
            context.RunOnUi(() =>
            {
                CustomNotification notification = new CustomNotification(context, backgroundResourceId, imageResourceId, message, helpMessage);
                notification.Duration = length;

                notification.Show();
            });
        }
    }
}
