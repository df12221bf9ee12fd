/*
 * Tracks the activity that was most recently created, started, restarted, resumed or given a new
 * intent, and exposes it as Activity; pausing and stopping leave it unchanged.
 */
using Android.App;

namespace ZENDENIX.Mobile.Droid 
{
    public class LifetimeMonitor : IActivityLifetimeListener, ICurrentTopActivity
    {
        public Activity Activity { get; private set; }

        public virtual void OnCreate(Activity activity) 
        {
            Activity = activity;
        }

        public virtual void OnStart(Activity activity)
        {
            Activity = activity;
        }

        public virtual void OnRestart(Activity activity) 
        {
            Activity = activity; 
        }

        public virtual void OnResume(Activity activity) 
        {
            Activity = activity;
        }

        public virtual void OnPause(Activity activity)
        {
        }

        public virtual void OnStop(Activity activity)
        {
        }

        public virtual void OnDestroy(Activity activity)
        {
            // Clears the field only when the destroyed activity is still the tracked one, so
            // destroying an older activity does not drop a newer one.
            if (Activity == activity)
            {
                Activity = null;
            }
        }

        public virtual void OnViewNewIntent(Activity activity) 
        {
            Activity = activity;
        }
    }
}
