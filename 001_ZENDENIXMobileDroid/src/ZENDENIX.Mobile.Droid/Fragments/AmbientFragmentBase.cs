/*
 * Base for the ambient home screen. It creates the AmbientFragmentBundle, sets the layout,
 * analytics view and cancel behavior, and loads ambient data for the current location through a
 * single data task. The location comes from the bundle or, if the bundle has none, from GpsHelper;
 * with no location the result is null. OnResume switches the location service to the ambient
 * threshold and OnPause switches it to low power. Any resume after the first that finds no ambient
 * data publishes an AmbientRefreshMessage.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using AndroidX.SwipeRefreshLayout.Widget;
using ZENDENIX.Mobile.Shared;
using ZENDENIX.Mobile.Shared.Sdk;

namespace ZENDENIX.Mobile.Droid.Fragments
{
    public abstract class AmbientFragmentBase : DataFragmentBase<AmbientFragmentBundle>
    {
        /// <summary>
        /// Lets OnResume skip the refresh request on the first resume only.
        /// </summary>
        private bool firstResume = true;

        protected ILocationService LocationService;

        public override void OnCreate(Android.OS.Bundle savedInstanceState)
        {
            // Keeps a bundle that is already set and creates a default one only when none exists,
            // before the base OnCreate runs.
            if (data == null)
            {
                data = new AmbientFragmentBundle();
            }

            base.OnCreate(savedInstanceState);

            layoutResourceId = Resource.Layout.FragmentAmbient;
            analyticsView = "Home";
            cancelBehavior = CancelBehavior.Disabled;
            LocationService = ServiceLocator.Get<ILocationService>();
        }

        protected override void Initialize(Android.OS.Bundle savedInstanceState)
        {
            UpdateBackground();
        }

        public override void SubscribeToMessages()
        {
            base.SubscribeToMessages();

            // Applies the theme background again, on the UI thread, each time the property mode
            // changes.
            Subscriptions.Add<PropertyModeRefreshMessage>(m => RunOnUi(() =>
            {
                UpdateBackground();
            }));
        }

        private void UpdateBackground()
        {
            layoutView.SetBackgroundResource(Theme.AmbientBackgroundColorId);
            layoutView.FindViewById<CachedImageView>(Resource.Id.ambientBackgroundImageView).SetImageResource(Theme.AmbientBackgroundDrawableId);
        }

        public virtual void SetupPullToRefresh(Android.Views.View view)
        {
            var swipeView = view.FindViewById<SwipeRefreshLayout>(Resource.Id.swipeView);
            swipeView.SetColorSchemeResources(Resource.Color.blue_phototou, Resource.Color.green_phototou,
                Resource.Color.red_phototou, Resource.Color.yellow_phototou);

            // Pull-to-refresh empties the ambient cache and calls Refresh, setting the spinner
            // flag before that call and clearing it after.
            swipeView.Refresh += (sender, e) =>
            {
                swipeView.Refreshing = true;

                AmbientUtilities.InvalidateCache();
                Refresh();

                swipeView.Refreshing = false;
            };
        }

        protected override List<DataTask> BuildDataTasks()
        {
            var taskList = new List<DataTask>();

            // The ambient-data task starts when the list is built. On success its result is stored
            // in the bundle, and that result may be null.
            var ambientDataTask = GetLocationAndAmbientDataAsyncTask();
            taskList.Add(new DataTask 
            { 
                TaskFactory = () => ambientDataTask, 
                Success = () =>
                {
                    data.AmbientData = ambientDataTask.Result;
                }
            });
            
            return taskList;
        }

        protected virtual async Task<AmbientData> GetLocationAndAmbientDataAsyncTask()
        {
            // A stored location is reused. Otherwise the current GPS location is read, and when
            // there is none the method returns null without calling AmbientUtilities.
            if (data.Location == null)
            {
                data.Location = GpsHelper.GetCurrentLocation(false);
                if (data.Location == null)
                {
                    return null;
                }
            }

            if(data.Location != null)
            {
                var settings = AuthContext.Settings;
                // Uses the user's search radius in miles and the fragment's cancellation token.
                return await AmbientUtilities.GetAmbientDataAsync(PropertyMode, data.Location, settings.SearchRadiusInMiles, cts.Token);
            }
            
            return null;
        }

        /// <summary>
        /// Stores the given location before refreshing, so the data task uses it and does not ask
        /// GPS.
        /// </summary>
        protected void Refresh(GeoPointModel location)
        {
            data.Location = location;
            base.Refresh();
        }

        /// <summary>
        /// Clearing ambient data and location makes RefreshRequired true. The ambient cache is
        /// emptied and the location threshold reset before the reload.
        /// </summary>
        public virtual void ResetAndRefresh()
        {
            data.AmbientData = null;
            data.Location = null;
            AmbientUtilities.InvalidateCache();
            ResetLocationService();
            Refresh();
        }

        // ========================================================================
        // Lifecycle Methods
        // ========================================================================

        public override void OnResume()
        {
            base.OnResume();
            LocationService.RestartLocationUpdates(new LocationThresholdFactory().Ambient);

            // Only later resumes with no ambient data ask for a reload, through the message hub.
            // AmbientFragment handles that message by invalidating the cache and refreshing.
            if (!firstResume && data.AmbientData == null)
            {
                MessageHub.PublishAsync(new AmbientRefreshMessage(new object()));
            }

            firstResume = false;
        }

        public override void OnPause()
        {
            LocationService.RestartLocationUpdates(new LocationThresholdFactory().LowPower);
            base.OnPause();
        }

        public override void OnDestroy()
        {
            if (layoutView != null)
            {
                var ambientBackgroundImageView = layoutView.FindViewById<CachedImageView>(Resource.Id.ambientBackgroundImageView);
                // Cleans up the cached background image, when the layout and the view exist,
                // before the base destroy runs.
                ambientBackgroundImageView?.CleanUp();
            }
            
            base.OnDestroy();
        }

        public void ResetLocationService()
        {
            LocationService.MonitoringThreshold = new LocationThresholdFactory().Ambient;
        }

        protected override bool RefreshRequired
        {
            get
            {
                return data == null || data.AmbientData == null || data.Location == null;
            }
        }
    }
}
