using System;
using Android.App;
using ZENDENIX.Mobile.Shared;

namespace ZENDENIX.Mobile.Droid.Activities {

    /// <summary>
    /// We want this to be a dialog, but a dialog that hides when we go to another activity.
    /// 
    /// This prevents the appearance of the dialog if we leave the app while it's up
    /// </summary>
    public class DialogLifetimeListener : IActivityLifetimeListener {
        /// <summary>
        /// A weak reference, so the listener does not keep a dismissed dialog alive.
        /// </summary>
        private WeakReference<Dialog> dialog;
        public Dialog Dialog {
            set { this.dialog = new WeakReference<Dialog>(value); }
        }

        public void OnCreate(Activity activity) {}

        public void OnStart(Activity activity) { 
        }
        
         public void OnRestart(Activity activity) { }

        public void OnResume(Activity activity) { }

        public void OnPause(Activity activity) { }

        /// <summary>
        /// Cancelling on stop, rather than on pause, keeps the dialog up through overlays but not
        /// when the app is left. The handle check avoids touching a disposed Java peer.
        /// </summary>
        public void OnStop(Activity activity) {
            if (this.dialog.TryGetTarget(out var dialog) && dialog.Handle.IsValid() && dialog.IsShowing) 
                dialog.Cancel();
        }

        public void OnDestroy(Activity activity) {
            
        }

        public void OnViewNewIntent(Activity activity) {
            
        }
    }
}
