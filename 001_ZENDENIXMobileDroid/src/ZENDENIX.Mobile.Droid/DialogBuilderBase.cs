using System;
using Android.App;
using Android.Content;
using ZENDENIX.Mobile.Droid.Activities;
using ZENDENIX.Mobile.Shared;

namespace ZENDENIX.Mobile.Droid
{
    public class DialogBuilderBase
    {
        protected Activity context;

        public DialogBuilderBase(Activity context)
        {
            this.context = context;
        }

        /// <summary>
        /// A null dialog is ignored.
        /// </summary>
        protected void ShowDialog(DialogBase dialog)
        {
            if (dialog == null)
                return;

            try
            {
                ActivityBase activity = this.ActivityBase;

                // if the context is no longer valid then don't show the dialog
                if (this.context != null && !this.context.IsFinishing)
                    dialog.Show();

                // The lifetime listener is registered only when the context is an ActivityBase
                // with a valid handle.
                if (activity != null && activity.Handle.IsValid())
                    activity.LifetimeListeners.Add(dialog.LifetimeListener);
            }
            catch (Java.Lang.RuntimeException)
            {
                // Occassionaly during startup there is an exception that the activity has been destroyed between the check for if its finishing above and when showing the dialog
                return;
            }
        }

        protected void AttachEventHandlers(DialogBase dialog)
        {
            if (dialog == null)
                return;

            // Both handlers remove the lifetime listener, so a dialog closed by either dismiss or
            // cancel is no longer held in the activity's list.
            dialog.DismissEvent += (sender, e) =>
            {
                ActivityBase activity = this.ActivityBase;
                if (activity != null)
                    activity.LifetimeListeners.Remove(dialog.LifetimeListener);
            };
            dialog.CancelEvent += (sender, e) =>
            {
                ActivityBase activity = this.ActivityBase;
                if (activity != null)
                    activity.LifetimeListeners.Remove(dialog.LifetimeListener);
            };
        }

        /// <summary>
        /// Will return the context as an ActivityBase if the context is one (which it pretty much always will be).
        /// </summary>
        protected ActivityBase ActivityBase => this.context as ActivityBase;
    }

    /// <summary>
    /// Adapts an optional action to Android's cancel listener; with no action, OnCancel does
    /// nothing.
    /// </summary>
    internal class TaskTokenCancelListener : Java.Lang.Object, IDialogInterfaceOnCancelListener
    {
        private System.Action cancelAction;

        public TaskTokenCancelListener(System.Action cancelAction = null)
        {
            this.cancelAction = cancelAction;
        }

        public void OnCancel(IDialogInterface dialog)
        {
            if (this.cancelAction != null)
                this.cancelAction();
        }
    }
}
