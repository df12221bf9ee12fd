using Android.App;
using Android.Content;
using ZENDENIX.Mobile.Droid.Activities;

namespace ZENDENIX.Mobile.Droid
{
    /// <summary>
    /// A dialog that goes away with its activity: its lifetime listener, registered with the activity while the dialog shows, cancels it when the activity stops.
    /// </summary>
    public class DialogBase : Dialog
    {
        public DialogBase(Context context, DialogLifetimeListener lifetimeListener, int themeResId = 0) : base(context, themeResId)
        {
            LifetimeListener = lifetimeListener;
            // The listener points back at only one dialog; handing it to a second dialog repoints
            // it.
            lifetimeListener.Dialog = this;
        }

        public DialogLifetimeListener LifetimeListener { get; }
    }
}
