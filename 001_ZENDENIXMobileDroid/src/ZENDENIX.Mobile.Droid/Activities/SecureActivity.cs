/*
 * Hosts the signed-in part of the app. OnCreate inflates the base layout and marks the secure
 * activity as active in the shared ApplicationContext. On a fresh start only, it builds either a
 * tablet composition of fragments or the phone home fragment. Intents carrying integration
 * metadata, a report to view or a logout flag are handled at creation or, because the launch mode
 * is single-task, through OnNewIntent once the instance exists. Resume and pause pair session
 * resume and pause with connecting and disconnecting location. The isPaused flag they keep gates
 * back navigation, and OnDestroy undoes the active flag, report polling and subscriptions.
 */
using System;
using Android;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using AndroidX.Fragment.App;
using ZENDENIX.Mobile.Droid.Fragments;
using ZENDENIX.Mobile.Shared;
using ZENDENIX.Mobile.Shared.Sdk;

namespace ZENDENIX.Mobile.Droid.Activities
{
    [Activity(Name = "com.zendenix.mobile.SecureActivity", Icon = "@drawable/layout_spacer", Label = "",
        Theme = "@style/Theme.ZENDENIX", LaunchMode = LaunchMode.SingleTask, WindowSoftInputMode = SoftInput.AdjustPan,
        ScreenOrientation = ScreenOrientation.Sensor)]
    public class SecureActivity : ActivityBase
    {
        /// <summary>
        /// Extra key read in OnNewIntent; a true value opens the login screen as a new task and
        /// finishes this activity.
        /// </summary>
        public const string EXTRA_LOGOUT = "zendenix:logout";

        private ILocationService locationService;
        /// <summary>
        /// Set first thing in OnPause and cleared at the end of OnResume; OnBackPressed ignores
        /// back presses while it is true.
        /// </summary>
        private bool isPaused;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.base_layout);

            locationService = ServiceLocator.Get<ILocationService>();

            ApplicationContext.Current.IsSecureActivityActive = true;

            // A non-null bundle means the activity is being recreated and the framework restores
            // the fragments already added, so Display runs only on a fresh start.
            if (bundle == null)
            {
                Display();
            }

            // Every report status change message opens a report dialog; the subscription lasts
            // until OnDestroy disposes Subscriptions.
            Subscriptions.Add<ReportStatusChangedMessage>(m => ReportHelper.GenerateReportDialog(m.ReportStatusSummary));

            // Only the launch intent is checked here; later intents to the running single-task
            // instance arrive through OnNewIntent.
            if (IntegrationIntentMetadataFactory.ContainsIntegrationMetadata(Intent))
            {
                HandleIntegrationIntent(Intent);
            }
        }

        /// <summary>
        /// Tablets get one left-hand fragment and four right-hand fragments (map, list, details,
        /// traffic count details), redirected into content_frame with a flag marking the property
        /// list as the home page; phones get the ambient fragment alone.
        /// </summary>
        private void Display()
        {
            if (ScreenHelper.IsTablet)
            {
                var container = new CompositionContext(Resource.Layout.tablet_layout);

                container.AddFragment<TabletAmbientVerticalFragment>(Resource.Id.tablet_left_hand_side);

                container.AddFragment<TabletPropertyMapFragment>(Resource.Id.tablet_right_hand_side_map);
                container.AddFragment<TabletPropertyListFragment>(Resource.Id.tablet_right_hand_side_list);
                container.AddFragment<TabletPropertyDetailsFragment>(Resource.Id.tablet_right_hand_side_details);
                container.AddFragment<TabletTrafficCountDetailsFragment>(Resource.Id.tablet_right_hand_side_traffic_details);

                var navContext = NavigationContext.Default(true, Resource.Id.content_frame);
                navContext.Data.PutBoolean("zendenix:property_list_is_homepage", true);
                NavigationHelper.Redirect<TabletAmbientCompositeFragment, PropertyResultsFragmentBundle>(container, navContext);
            }
            else
            {
                NavigationHelper.Redirect<AmbientFragment>(true);
            }
        }

        private void HandleIntegrationIntent(Intent intent)
        {
            // The metadata is read back from the intent extra and turned into a command; a null
            // command means nothing runs.
            var metadata = intent.GetObject<IntegrationIntentMetadata>("zendenix:intent_metadata");
            var intentCommand = IntentCommandFactory.CreateCommand(metadata);

            if (intentCommand != null)
            {
                // The command is posted to the current thread's looper and runs 100 ms later,
                // after the current lifecycle callback has returned rather than inside it.
                new Handler().PostDelayed(() => intentCommand.Execute(), 100);
            }
        }

        public override void OnLowMemory()
        {
            // Forces a blocking collection of every generation of the managed heap before the
            // framework's own low-memory handling runs.
            GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
            base.OnLowMemory();
        }

        protected override void OnResume()
        {
            SessionHelper.Resume();
            MaintenanceMessageHelper.CheckForMessages();

            // Location is connected on every resume and disconnected on every pause, so updates
            // flow only while the activity is in the foreground.
            locationService.Connect();
            locationService.StartLocationUpdates();

            base.OnResume();
            isPaused = false;
        }

        protected override void OnPause()
        {
            isPaused = true;
            SessionHelper.Pause();
            
            locationService.Disconnect();

            base.OnPause();
        }

        protected override void OnPostCreate(Bundle savedInstanceState)
        {
            base.OnPostCreate(savedInstanceState);
            // Registers the drawer state
            SettingsHelper.SyncState();
        }

        public override void OnConfigurationChanged(Android.Content.Res.Configuration newConfig)
        {
            base.OnConfigurationChanged(newConfig);
            // Forwards configuration changes;
            SettingsHelper.OnConfigurationChanged(newConfig);
        }

        protected override void OnNewIntent(Intent intent)
        {
            Log("New intent received for SecureActivity: {0}".WithFormat(intent.Extras));

            // Intents without extras are dropped entirely and never reach base.OnNewIntent.
            if (intent.Extras == null)
            {
                return;
            }

            // The order of checks sets priority: integration metadata beats a report view, which
            // beats logout; only an intent matching none reaches the base class.
            if (IntegrationIntentMetadataFactory.ContainsIntegrationMetadata(intent))
            {
                HandleIntegrationIntent(intent);
            }
            else if (intent.Extras.ContainsKey("zendenix:report_view"))
            {
                var report = intent.Extras.GetObject<ReportBaseViewModel>("zendenix:report_view");

                if (report != null)
                {
                    // The report is stored in PermissionRequestData before the permission check;
                    // when CheckPermissions returns false the method returns without viewing and
                    // the report stays stored.
                    PermissionRequestData.Report = report;

                    if (!this.CheckPermissions(Manifest.Permission.WriteExternalStorage, 519, Resource.String.permission_needed_rationale_to_view_reports, true))
                    {
                        return;
                    }
                    
                    ReportHelper.ViewReport(report);
                }
            }
            else if (intent.Extras.GetBoolean(EXTRA_LOGOUT, false))
            {
                // Login starts as a new task, then Finish removes this activity.
                var logoutIntent = new Intent(this, typeof(LoginActivity));
                logoutIntent.SetFlags(ActivityFlags.NewTask);
                StartActivity(logoutIntent);
                Finish();
            }
            else
            {
                base.OnNewIntent(intent);
            }
        }

        public override void OnBackPressed()
        {
            if (!isPaused)
            {
                NavigationHelper.Back(this, false, false);
            }
        }

        protected override void OnDestroy()
        {
            ApplicationContext.Current.IsSecureActivityActive = false;

            // SettingsHelper is disposed only on phones.
            if (!ScreenHelper.IsTablet)
            {
                SettingsHelper.Dispose();
            }

            // Stops the report polling service so it does not keep running after this activity is
            // destroyed.
            StopService(new Intent(Android.App.Application.Context, typeof(ReportPollingService)));

            Subscriptions?.Dispose();

            base.OnDestroy();
        }
    }
}
