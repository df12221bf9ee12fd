/*
 * Closes the dialog held in Dialog for the dialog builders, hiding the current activity's soft
 * keyboard first. Cancel runs the dialog's cancel handling, while Dismiss closes it without that.
 * Both leave things alone while Dialog is null.
 */
using Android.App;
using Android.Content;
using Java.Lang;
using ZENDENIX.Mobile.Droid.Activities;

namespace ZENDENIX.Mobile.Droid
{
    public class CustomDialogListener : Object, ICustomDialogInterface
    {
        public Dialog Dialog { get; set; }

        public virtual void Cancel()
        {
            ActivityBase activity = ApplicationContext.Activity;
            if (activity != null)
                activity.HideKeyboard();

            if (this.Dialog != null)
                this.Dialog.Cancel();
        }


        public virtual void Dismiss()
        {
            ActivityBase activity = ApplicationContext.Activity;
            if (activity != null)
                activity.HideKeyboard();

            if (this.Dialog != null)
                this.Dialog.Dismiss();
        }
    }
}
