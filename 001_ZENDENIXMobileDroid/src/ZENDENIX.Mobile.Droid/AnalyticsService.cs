/*
 * Sends app analytics to two backends, a Google Analytics Tracker and Firebase Analytics, each
 * gated by its own enabled flag. Both flags start true, so the constructor always builds the
 * tracker and the Firebase instance; IsDisabled later only switches both flags together. Sign-in
 * and sign-out set or clear the user id on both backends, and UpdateSettings rebuilds the tracker
 * from the current tracking id. Screen and Event log to Firebase on the calling thread and to
 * Google Analytics on a thread-pool task, while Exception reports to both and swallows any error.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

using Android.App;
using Android.Gms.Analytics;
using Android.Gms.Analytics.HitBuilders;
using Android.OS;
using Android.Util;

using ZENDENIX.Mobile.Shared;
using ZENDENIX.Mobile.Shared.Sdk;

using Firebase.Analytics;

namespace ZENDENIX.Mobile.Droid
{
    public class AnalyticsService : IAnalyticsService
    {
        #region Methods
        /// <summary>
        /// With setIdentifier true, the new tracker gets AuthContext.UserId at once, so hits sent
        /// before SignIn already carry it.
        /// </summary>
        public AnalyticsService()
        {
            if (GA_ENABLED)
            {
                UpdateGATrackingId(true);
            }

            if (FIREBASE_ENABLED)
            {
                firebaseAnalytics = FirebaseAnalytics.GetInstance(Android.App.Application.Context);
            }
        }
        /// <summary>
        /// A newly built Tracker starts without the &amp;uid value, so the identifier is set again
        /// after the tracking id is reloaded.
        /// </summary>
        public void UpdateSettings()
        {
            if (GA_ENABLED)
            {
                UpdateGATrackingId(true);
            }
        }

        public void SignIn()
        {
            if (GA_ENABLED)
            {
                // Starts a new Google Analytics session with a screen view hit; it is sent before
                // the user id below is set on the tracker.
                var screenViewBuilder = new HitBuilders.ScreenViewBuilder().SetNewSession();
                gaTracker.Send(screenViewBuilder.Build());
            }

            if (GA_ENABLED)
            {
                SetGAIdentifier(AuthContext.UserId);
            }

            if (FIREBASE_ENABLED)
            {
                SetFirebaseIdentifier(AuthContext.UserId);
            }
        }
        public void SignOut()
        {
            if (GA_ENABLED)
            {
                SetGAIdentifier("");
            }

            if (FIREBASE_ENABLED)
            {
                SetFirebaseIdentifier("");
            }
        }

        public void ChangeApplicationMode(PropertyMode propertyMode)
        {
            // Reported as an ordinary event: on Firebase the action becomes Property_Mode_Updated
            // with a Mode parameter, while Google Analytics receives only the action.
            var evt = new AnalyticsEvent { Action = "Property Mode Updated", Attributes = new Dictionary<string, string> { { "Mode", propertyMode.ToString() } } };
            Event(evt);
        }

        public void Screen(string name, string propertyMode = null, bool upload = true)
        { 
            if (FIREBASE_ENABLED)
            {
                LogFirebaseScreen(name, propertyMode);
            }

            // Only the Google Analytics hit runs on a thread-pool task; the Firebase call above
            // has already finished on the caller's thread.
            TaskActionsDroid.LogExceptions(Task.Run(() =>
            {
                if (GA_ENABLED)
                {
                    LogGAScreen(name);
                }
                
            }));
        }

        public void Event(AnalyticsEvent evt, bool upload = true)
        {
            if (FIREBASE_ENABLED)
            {
                LogFirebaseEvent(evt);
            }

            TaskActionsDroid.LogExceptions(Task.Run(() =>
            {
                if (GA_ENABLED)
                {
                    LogGAEvent(evt);
                }
            }));
        }

        

        #region Exception events

        /// <summary>
        /// The empty catch stops a failure during reporting from raising a new exception; if the
        /// Google Analytics call throws, the Firebase report is skipped.
        /// </summary>
        public void Exception(Exception exc)
        {
            try
            {
                if (GA_ENABLED)
                {
                    LogGAException(exc);
                }

                if (FIREBASE_ENABLED)
                {
                    LogFirebaseException(exc);
                }
            }
            catch
            {
            }
        }
        #endregion

        #region Google Analytics methods

        void UpdateGATrackingId(bool setIdentifier)
        {
            var instance = GoogleAnalytics.GetInstance(Android.App.Application.Context);
            gaTracker = instance.NewTracker(AnalyticsConstants.GetGATrackingId());
            if (setIdentifier)
            {
                SetGAIdentifier(AuthContext.UserId);
            }
        }

        void SetGAIdentifier(string value)
        {
            // &uid is the Google Analytics user id field, and every later hit from this tracker
            // carries it.
            gaTracker.Set("&uid", value);
        }

        void LogGAScreen(string name)
        {
            gaTracker.SetScreenName(name);
            var evt = new HitBuilders.ScreenViewBuilder();
            gaTracker.Send(evt.Build());
        }

        void LogGAEvent(AnalyticsEvent evt)
        {
            // Uses a fixed category string with the event action; the event's attributes are not
            // sent to Google Analytics.
            var evtBuilder = new HitBuilders.EventBuilder("ZENDENIX Mobile", evt.Action);
            gaTracker.Send(evtBuilder.Build());
        }

        void LogGAException(Exception ex)
        {
            var evtBuilder = new HitBuilders.ExceptionBuilder().SetDescription(ex.Message).SetFatal(true);
            gaTracker.Send(evtBuilder.Build());
        }
        #endregion
        #region Firebase methods

        void SetFirebaseIdentifier(string userId)
        {
            firebaseAnalytics.SetUserId(userId);
        }

        void LogFirebaseScreen(string name, string propertyMode = null)
        {
            firebaseAnalytics.SetCurrentScreen((Android.App.Activity)ApplicationContext.Activity, name, null);
            var evt = new Bundle();
            // Logged as Firebase's standard view_item event, with item_name set to the screen name
            // plus " Viewed", so Search gives "Search Viewed"; the mode parameter is added only
            // when propertyMode is non-empty.
            evt.PutString(FirebaseAnalytics.Param.ItemName, name + " Viewed");
            if (!string.IsNullOrEmpty(propertyMode))
            {
                evt.PutString(AnalyticsConstants.CustomDimensions.Mode.ToString(), propertyMode);
            }
            firebaseAnalytics.LogEvent(FirebaseAnalytics.Event.ViewItem, evt);
        }

        void LogFirebaseEvent(AnalyticsEvent evt)
        {
            var evtBundle = new Bundle();
            if (evt.Attributes != null)
            {
                foreach (var key in evt.Attributes.Keys)
                {
                    // Keys are cleaned the same way as the action name, so two keys that clean to
                    // the same text end up as one bundle entry.
                    evtBundle.PutString(FixEventId(key), evt.Attributes[key]);
                }
            }
            firebaseAnalytics.LogEvent(FixEventId(evt.Action), evtBundle);
        }
        /// <summary>
        /// Because of the + in the pattern, each run of disallowed characters collapses into one
        /// underscore: "Property Mode Updated" becomes "Property_Mode_Updated", which at 21
        /// characters is not cut.
        /// </summary>
        string FixEventId(string eventId)
		{
			//replace anything that isn't alpha-numerical or underscore with an underscore
			eventId = Regex.Replace(eventId, @"[^a-zA-Z0-9_]+", "_", RegexOptions.Compiled);
			//cut off anything over 40 chars
			return eventId.Substring(0, Math.Min(40, eventId.Length));
		}

        void LogFirebaseException(Exception exc)
        {
            string fullStackTrace = "";
            try
            {
                var tgt = exc.TargetSite;
                // Builds "type (@declaring type:method)" from the method that threw; when
                // TargetSite is null, the property access throws and the catch falls back to the
                // exception type name alone.
                fullStackTrace = "{0} (@{1}:{2})".WithFormat(exc.GetType().FullName, tgt.DeclaringType.FullName, tgt.Name);
            }
            catch
            {
                fullStackTrace = (exc.GetType().FullName);
            }

            var evt = new Bundle();
            evt.PutString("Description", fullStackTrace);
            firebaseAnalytics.LogEvent("Error", evt);
        }
        #endregion
        #endregion
        #region Properties
        public string Referrer { get; set; }
        /// <summary>
        /// True only when both backends are off; setting it writes the same value to both flags.
        /// </summary>
        public bool IsDisabled { get { return !GA_ENABLED && !FIREBASE_ENABLED; } set { GA_ENABLED = FIREBASE_ENABLED = !value; } }
        #endregion
        #region Attributes
        Tracker gaTracker;
        FirebaseAnalytics firebaseAnalytics;

        bool GA_ENABLED = true;
        bool FIREBASE_ENABLED = true;
        #endregion
    }
}
