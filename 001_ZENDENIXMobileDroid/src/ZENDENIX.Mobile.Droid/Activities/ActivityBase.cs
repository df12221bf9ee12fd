/*
 * Base Android activity that wires shared services into every screen and routes lifecycle,
 * activity-result and permission callbacks. The constructor resolves logging and analytics from
 * ServiceLocator and creates the subscription and listener lists. Each lifecycle override runs its
 * OnView* hook before the framework call. OnResume also sends a screen analytics event, checks
 * Google Play services, saves crash data after a delay and sends an App Resumed event. Results
 * from other activities and from permission prompts are dispatched by request code to location,
 * messenger and helper calls. Unmatched codes go to the base class or are published as a
 * PermissionsChangedMessage.
 */
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Gms.Common;
using Android.Locations;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Content.PM;
using Android.Provider;
using ZENDENIX.Mobile.Shared;
using ZENDENIX.Mobile.Shared.Sdk;
using Permission = Android.Content.PM.Permission;
using Android.Text;

namespace ZENDENIX.Mobile.Droid.Activities
{
    public abstract class ActivityBase : Activity
    {
        
        /// <summary>
        /// Request code handed to the Play services error dialog; the default branch of
        /// OnActivityResult matches it to close the activity when the user cancels the resolution.
        /// </summary>
        private const int GooglePlayServicesResolutionCode = 1973;
        /// <summary>
        /// Screen name reported on each resume; subclasses such as DeviceRegistrationActivity set
        /// it before calling base.OnCreate, and a null or empty value skips the screen event.
        /// </summary>
        protected String analyticsView;
        private ILoggingService loggingService{ get; set; }
        protected IAnalyticsService Analytics { get; private set; }
        protected SubscriptionList Subscriptions { get; set; }
        protected internal List<IActivityLifetimeListener> LifetimeListeners { get; protected set; }
        protected View ContentView {
            // Looks up the framework content frame inside the window's decor view, so it holds
            // whatever layout the subclass passed to SetContentView; SaveCrashData hands it to the
            // crash-data sink.
            get { return Window.DecorView.FindViewById (Android.Resource.Id.Content); }

        }

        #region Activity Members

        /// <summary>
        /// Services are resolved from ServiceLocator at construction time, so they must be
        /// registered before any activity is instantiated.
        /// </summary>
        protected ActivityBase() : base()
        {
            loggingService = ServiceLocator.Get<ILoggingService>();
            Analytics = ServiceLocator.Get<IAnalyticsService>();
            Subscriptions = new SubscriptionList();
            LifetimeListeners = new List<IActivityLifetimeListener>();
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            this.OnViewCreate(savedInstanceState);
            // Set after the OnViewCreate hook but before subclasses call SetContentView, so the
            // layouts they inflate go through this factory; Android allows a factory to be set
            // only once per inflater.
            this.LayoutInflater.Factory = new DefaultTypeTextFactory();
            UpdateOrientation();
        }

        /// <summary>
        /// Reads the system auto-rotate setting. With auto-rotate on and locked false the activity
        /// follows the sensor; with auto-rotate off, or locked true, it is pinned with Nosensor, so
        /// a later call with the default argument restores Sensor only when auto-rotate is on.
        /// </summary>
        public void UpdateOrientation(bool locked = false)
        {
            var rotation = Settings.System.GetInt(this.ContentResolver, Settings.System.AccelerometerRotation, 0) == 1;
            //if the previous state was locked, then unlock it when a new screen starts
            RequestedOrientation = (!rotation || locked) ? ScreenOrientation.Nosensor : ScreenOrientation.Sensor;
        }

        protected override void OnStart()
        {
            this.OnViewStart();
            base.OnStart();
        }

        protected override void OnRestart()
        {
            this.OnViewRestart();
            base.OnRestart();
        }

        protected override void OnStop()
        {
            this.OnViewStop();
            base.OnStop();
        }

        protected override void OnResume()
        {
            
            // The OnView* hook runs before the framework call here, as in the start, restart,
            // stop, pause and destroy overrides.
            this.OnViewResume();
            base.OnResume();
            // Virtual, so subclasses can change or suppress the screen event sent on each resume.
            OnResumeViewChange();

            //validate play services
            if (ValidateGooglePlayServices())
            {
                // Runs only when Play services report Success; when a dialog is shown instead, the
                // hook is skipped for this resume and the check repeats on the next one.
                OnValidatePlayServicesSuccess();
            }
            //re-save the crash data (in background)
            SaveCrashData();
            // Sent on every resume, including the first one after OnCreate.
            Analytics.Event(new AnalyticsEvent("App Resumed"), true);
        }

        protected virtual void OnResumeViewChange()
        {
            if (!String.IsNullOrEmpty(analyticsView))
            {
                //reset mode in case it has changed
                Analytics.Screen(analyticsView, AuthContext.PropertyMode.ToString(), true);
            }
        }

        protected override void OnPause()
        {
            this.OnViewPause();
            base.OnPause();
        }

        protected override void OnNewIntent(Intent intent)
        {
            base.OnNewIntent(intent);
        }
        
        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            // Code 1776 with Ok reconnects the location service. Code 1 with either Ok or Canceled
            // restarts location updates and publishes an AmbientRefreshMessage. Other results for
            // these two codes are ignored, and neither code reaches the base class.
            switch (requestCode)
            {
                //login
                case 1776:
                    if (resultCode == Result.Ok)
                    {
                        //let the service know they are logged in
                        ServiceLocator.Get<ILocationService>().Connect();
                    }
                    break;
                //device registration
                case 1:
                    if (resultCode == Result.Ok || resultCode == Result.Canceled)
                    {
                        //refresh the ambient stuffs
                        ServiceLocator.Get<ILocationService>().RestartLocationUpdates();
                        ServiceLocator.Get<ITinyMessengerHub>().PublishAsync(new AmbientRefreshMessage(this));

                    }
                    
                    break;
                default:
                    // The Play services resolution result is consumed here: Canceled closes the
                    // activity, and any other result is left for the next OnResume to re-check.
                    // Only codes that match nothing fall through to the base class.
                    if (requestCode == GooglePlayServicesResolutionCode)
                    {
                        if (resultCode == Result.Canceled)
                            Finish();
                    }
                    else
                    {
                        base.OnActivityResult(requestCode, resultCode, data);
                    }
                    break;
            }
        }

        protected override void OnDestroy()
        {
            this.OnViewDestroy();
            base.OnDestroy();

            //garbage collection can be an expensive operation for a mobile app
            //so this is a great way to introduce a manual gc since the view is destroyed and the logging service
            //has been disconnected
            TaskActionsDroid.LogExceptions(Task.Run(async () =>
            {
                //brief delay to let on destroy finish
                await Task.Delay(5.Seconds());
                // Runs on a thread-pool thread about five seconds after OnDestroy returns; the
                // task is passed to TaskActionsDroid.LogExceptions and not awaited.
                System.GC.Collect();
            }));
        }
        
        #endregion
        
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
            // An empty grantResults array skips both the handler and the PermissionsChangedMessage
            // and goes straight to the base class; Android delivers empty arrays when a permission
            // request is interrupted.
            if (grantResults.Length > 0)
            {
                if (HandlePermissionResult(requestCode, permissions, grantResults))
                {
                    // A handled request returns without publishing the message or calling the base
                    // class.
                    return;
                }
                //some legacy code references
                ServiceLocator.Get<ITinyMessengerHub>().PublishAsync(new PermissionsChangedMessage(this, requestCode, permissions, grantResults));
            }

            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

        /// <summary>
        /// Automatically handles granted permissions based off of the request code issued in the PermissionRequestState singleton
        /// </summary>
        protected virtual bool HandlePermissionResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
            // Any denied permission returns false, so the caller publishes
            // PermissionsChangedMessage instead. The phone number, report, plat map address and
            // URL used below are read from PermissionRequestData, which must be filled before the
            // request is made.
            if (!grantResults.AllGranted()) { return false; }
            switch (requestCode)
            {
                //call
                case 511:
                    CallHelper.CallAfterPermissionsCheck(PermissionRequestData.PhoneNumber);
                    return true;
                //add support to contacts
                case 515:
                    ContactsHelper.AddZENDENIXHelpDeskToContacts();
                    return true;
                //view report
                case 519:
                    ReportHelper.ViewReport(PermissionRequestData.Report);
                    return true;
                //plat map download
                case 522:
                    PropertyActionHelper.DownloadPlatMap(PermissionRequestData.PropertyAddress, PermissionRequestData.PlatMapUrl);
                    return true;
                //profile photo
                case 520:
                    // Without an initialized SettingsHelper the photo and logo cases return false,
                    // so the result falls back to the published message.
                    if (SettingsHelper.IsInitialized)
                    {
                        SettingsHelper.ProfileViewBuilder.AddPhoto();
                        return true;
                    }
                    return false;
                //profile logo
                case 521:
                    if (SettingsHelper.IsInitialized)
                    {
                        SettingsHelper.ProfileViewBuilder.AddLogo();
                        return true;
                    }
                    return false;
                //enable location
                case 512:
                    // A single-permission request sets granted to true; a request with more than
                    // one result leaves it false and skips the refresh. This case returns true
                    // either way.
                    var granted = grantResults.Length == 1 && grantResults[0] == Permission.Granted;
                    Analytics.Event(new AnalyticsEvent { Action = "Location Services Enabled", Attributes = new Dictionary<string, string> { { "Granted", granted.ToString() } } }, true);

                    if (granted)
                    {
                        //refresh the ambient stuffs
                        ServiceLocator.Get<ILocationService>().RestartLocationUpdates();
                        ServiceLocator.Get<ITinyMessengerHub>().PublishAsync(new AmbientRefreshMessage(this));
                    }
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Override point invoked from OnResume after a successful Play services check; empty here.
        /// </summary>
        protected virtual void OnValidatePlayServicesSuccess() { }

		/// <summary>
		/// Returns true only for ConnectionResult.Success. A user-resolvable error shows Google's
		/// dialog, whose outcome comes back to OnActivityResult under
		/// GooglePlayServicesResolutionCode. Any other error shows a custom dialog whose OK button
		/// finishes the activity. Both failure paths return false.
		/// </summary>
		private bool ValidateGooglePlayServices()
		{
			GoogleApiAvailability googleAPI = GoogleApiAvailability.Instance;
            var resultCode = googleAPI.IsGooglePlayServicesAvailable(this);
            //validate GSM library has all the required APIs
			if (resultCode != ConnectionResult.Success)
			{
				if (googleAPI.IsUserResolvableError(resultCode))
					ShowPlayServicesErrorDialog(resultCode);
				else
                    this.CustomDialogBuilder().Show(new NotificationArgs
                    {
                        Title = "Google Play Services Required",
                        Message = "Unfortunately, this device is not supported.",
                        PositiveButtonText = "OK",
                        PositiveAction = () =>    {//we CANNOT proceed without location!
                            Finish();
                        },
                        HideNegativeButton = true,
                        PositiveButtonStyle = NotificationArgs.ButtonStyle.RedWithWhiteText
                    }
                    );
                return false;
			}

            return true;
		}

		/// <summary>
		/// The dialog is tied to GooglePlayServicesResolutionCode so that its result reaches the
		/// default branch of OnActivityResult.
		/// </summary>
		public void ShowPlayServicesErrorDialog (int code)
		{
			var dialog = GoogleApiAvailability.Instance.GetErrorDialog(this, code, GooglePlayServicesResolutionCode);
            dialog.Show();
		}



        private void SaveCrashData()
        {
            // The task is started and not awaited; after a one-second delay, ContentView is read
            // and passed to AppCenterLoggingSink.
            Task.Run(async () =>
            {
                await Task.Delay(1000);
                AppCenterLoggingSink.SaveCrashData(ContentView);
            });
        }

        public void Log(string message)
        {
            // Always logs at Debug level.
            loggingService.Log(CommonEnums.LogLevel.Debug, message);
        }

        /// <summary>
        /// Defaults to the global AuthContext value; subclasses can override it to report a
        /// different mode.
        /// </summary>
        public virtual PropertyMode PropertyMode => AuthContext.PropertyMode;
        
    }
}
