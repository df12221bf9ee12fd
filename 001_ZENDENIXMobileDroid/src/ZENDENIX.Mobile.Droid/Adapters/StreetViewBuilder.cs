/*
 * Drives the Street View panorama in the property detail header. It checks whether imagery exists
 * near the property, creates the panorama view, points it at the property and enables interaction
 * once a panorama is found there. The constructor registers the builder as the panorama-ready
 * callback. That callback stores the panorama, attaches a PanoramaChangeListener and sets
 * streetViewLoadedSignal, which Display and UpdateLocationAsync wait on from background tasks. A
 * location update moves the panorama on the UI thread, then waits on the listener's own signal to
 * learn whether a panorama was found. Destroy tears down the view and releases the panorama,
 * listener, signal and references.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.Runtime;
using Android.Views;
using ZENDENIX.Mobile.Droid.Activities;
using ZENDENIX.Mobile.Droid.Fragments;
using ZENDENIX.Mobile.Shared;
using ZENDENIX.Mobile.Shared.Sdk;

namespace ZENDENIX.Mobile.Droid.Adapters
{
    public class StreetViewBuilder : Java.Lang.Object, IOnStreetViewPanoramaReadyCallback
    {
        /// <summary>
        /// Search radius in metres passed to SetPosition when looking for the nearest panorama.
        /// </summary>
        private const int StreetViewSearchRadius = 50;

        /// <summary>
        /// Turns the panorama change callback into an awaitable yes/no. Each change stores the new
        /// location and sets a manual-reset signal, which stays set until ClearCurrentLocation
        /// resets it.
        /// </summary>
        public class PanoramaChangeListener : Java.Lang.Object, StreetViewPanorama.IOnStreetViewPanoramaChangeListener
        {
            /// <summary>
            /// Milliseconds HasCurrentLocationAsync waits for a change before answering anyway.
            /// </summary>
            private const int LOCATION_DELAY = 3000;

            private StreetViewPanoramaLocation location;
            private readonly EventWaitHandle locationSignal = new EventWaitHandle(false, EventResetMode.ManualReset);

            public PanoramaChangeListener() { }
            /// <summary>
            /// Constructor the Xamarin runtime uses when wrapping an existing Java instance.
            /// </summary>
            protected PanoramaChangeListener(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
            {
            }

            public void OnStreetViewPanoramaChange(StreetViewPanoramaLocation location)
            {
                // A null location still sets the signal, so a waiter wakes at once and reports
                // false.
                this.location = location;
                locationSignal.Set();
            }

            /// <summary>
            /// Waits on a pool thread so the caller is not blocked. If no change arrives within
            /// 3000 ms the task still completes: true only if a location was stored by then,
            /// otherwise false.
            /// </summary>
            public Task<bool> HasCurrentLocationAsync()
            {
                var tcs = new TaskCompletionSource<bool>();
                TaskActionsDroid.LogExceptions(Task.Run(() =>
                {
                    locationSignal.WaitOne(LOCATION_DELAY);
                    tcs.TrySetResult(location != null);
                }));
                return tcs.Task;
            }

            /// <summary>
            /// Must run before a new SetPosition; otherwise a signal or location left over from an
            /// earlier position would answer the next wait.
            /// </summary>
            public void ClearCurrentLocation()
            {
                locationSignal.Reset();
                location = null;
            }

            public new void Dispose()
            {
                if (location != null)
                {
                    location.Dispose();
                    location = null;
                }
                locationSignal?.Dispose();
                base.Dispose();
            }
        }

        private View headerView;
        private PropertyDetailsAdapterBundle bundle;
        private TouchStreetView panoramaView;

        private StreetViewPanorama panorama;
        private PanoramaChangeListener streetViewListener;
        /// <summary>
        /// Manual-reset: once the panorama is ready this stays set, so every later wait returns
        /// immediately.
        /// </summary>
        private readonly EventWaitHandle streetViewLoadedSignal = new EventWaitHandle(false, EventResetMode.ManualReset);

        /// <summary>
        /// Constructor the Xamarin runtime uses when wrapping an existing Java instance.
        /// </summary>
        protected StreetViewBuilder(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public StreetViewBuilder(PropertyDetailsAdapterBundle bundle, View headerView)
        {
            this.bundle = bundle;
            this.headerView = headerView;

            panoramaView = headerView.FindViewById<TouchStreetView>(Resource.Id.PropertyDetailsStreetView);
            // Registers this object as the ready callback; OnStreetViewPanoramaReady runs later
            // and releases the waits on streetViewLoadedSignal.
            panoramaView.GetStreetViewPanoramaAsync(this);
        }

        public void UpdateVisibility(bool isVisible)
        {
            panoramaView.IfValid(it => it.Visibility = isVisible ? ViewStates.Visible : ViewStates.Gone);
        }

        public void OnStreetViewPanoramaReady(StreetViewPanorama panorama)
        {
            this.panorama = panorama;
            streetViewListener = new PanoramaChangeListener();
            panorama.SetOnStreetViewPanoramaChangeListener(streetViewListener);
            // Set only after the listener is attached, so code released by the signal finds both
            // the panorama and the listener assigned.
            streetViewLoadedSignal.Set();
        }

        /// <summary>
        /// The availability check runs on a pool thread. Only an available response calls success,
        /// marshalled to the UI thread; errors are reported and shown as a toast.
        /// </summary>
        public void CheckStreetViewAvailability(CancellationTokenSource cts, Action success)
        {
            TaskActionsDroid.LogExceptions(Task.Run(async () =>
            {
                try
                {
                    var response = await MapUtilities.GetStreetViewImageAvailability(bundle.Data.Property.Centroid, cts.Token);
                    if (response != null && response.Response.IsAvailable)
                    {
                        ApplicationContext.Activity.RunOnUi((() => { success(); }));
                    }
                }
                catch (Exception ex)
                {
                    ex.ProcessError();
                    TaskActionsDroid.ToastError("Error detecting street view");
                }
            }, cts.Token));
        }

        public void Display(Action<bool> updateButtons, Action failure)
        {
            // The lifetime listener is registered only when Create returns true and a current
            // fragment exists.
            if (panoramaView.Create(null))
            {
                (NavigationHelper.CurrentFragment)?.LifetimeListeners.Add(new StreetViewLifetimeListener(panoramaView));
            }
            TaskActionsDroid.LogExceptions(Task.Run(async () =>
             {
                 // Blocks a pool thread, with no timeout, until the panorama is ready, then clears
                 // any earlier location before moving the panorama.
                 streetViewLoadedSignal.WaitOne();
                 streetViewListener.ClearCurrentLocation();
                 var wasSuccesful = await UpdateLocation(updateButtons);
                 if (wasSuccesful)
                 {
                     ApplicationContext.Activity.RunOnUi(() => UpdateOptions(true));
                 }
                 else
                 {
                     // Unlike the success path, failure is invoked on the background thread, not
                     // the UI thread.
                     failure();
                 }
             }));
            // Recorded on every Display call, before and regardless of the location result.
            ServiceLocator.Get<IAnalyticsService>().Event(new AnalyticsEvent("Property Street View Viewed"), true);
        }

        private async Task<bool> UpdateLocation(Action<bool> updateButtons)
        {
            return await UpdateLocationAsync(bundle.Data.Centroid, updateButtons);
        }

        private async Task<bool> UpdateLocationAsync(GeoPointModel location, Action<bool> updateButtons)
        {
            var isValid = false;
            var activity = ApplicationContext.Activity;
            if (location == null)
            {
                return false;
            }

            // Waits up to 3 seconds for readiness; when reached from Display, the earlier
            // unbounded wait makes this return at once.
            streetViewLoadedSignal.WaitOne(3.Seconds());
            // SetPosition runs on the UI thread. Buttons are disabled while the search runs, and
            // the second UI block re-enables them on every path.
            activity.RunOnUi(() =>
            {
                if (panorama != null && panorama.Handle.IsValid())
                {
                    updateButtons(false);
                    panorama.SetPosition(location.ToLatLng(), StreetViewSearchRadius);
                }
            });

            // The wait starts right after SetPosition is posted, not after it runs. The signal was
            // cleared beforehand and is manual-reset, so a change raised in between is still seen.
            if (streetViewListener != null && streetViewListener.Handle.IsValid())
            {
                isValid = await streetViewListener.HasCurrentLocationAsync();
            }

            if (panorama == null)
            {
                isValid = false;
            }

            activity.RunOnUi(() =>
            {
                if (!isValid || panorama == null || !panorama.Handle.IsValid())
                {
                    updateButtons(true);
                    return;
                }

                // The heading is computed from the found panorama's position to the property, so
                // the camera turns to face the property.
                var bearing = (float) MapUtilities.ComputeHeading(panorama.Location.Position.ToGeoPointModel(), location);
                UpdateBearing(bearing);
                updateButtons(true);
            });
            return isValid;
        }

        /// <summary>
        /// Copies the old camera and changes only the bearing; the default duration of 0 makes the
        /// turn immediate.
        /// </summary>
        private void UpdateBearing(float bearing, long durationMs = 0)
        {
            var oldCamera = panorama.PanoramaCamera;
            var newCamera = new StreetViewPanoramaCamera.Builder(oldCamera).Bearing(bearing).Build();
            panorama.AnimateTo(newCamera, durationMs);
        }

        /// <summary>
        /// Called with true only after a panorama was found; zoom, panning, navigation and street
        /// names are switched together.
        /// </summary>
        private void UpdateOptions(bool interactive = true)
        {
            if (panorama != null)
            {
                panorama.ZoomGesturesEnabled = interactive;
                panorama.PanningGesturesEnabled = interactive;
                panorama.UserNavigationEnabled = interactive;
                panorama.StreetNamesEnabled = interactive;
            }
        }

        /// <summary>
        /// The view is paused and destroyed only if it was created and still has a valid handle;
        /// its wrapper is then disposed either way. base.Dispose releases this Java peer last,
        /// after every field has been let go.
        /// </summary>
        public void Destroy()
        {
            if (panoramaView != null)
            {
                if (panoramaView.Created && panoramaView.Handle.IsValid())
                { 
                    panoramaView.OnPause();
                    panoramaView.OnDestroy();
                }
                panoramaView.Dispose();
                panoramaView = null;
            }
            if (panorama != null && panorama.Handle.IsValid())
            {
                panorama.Dispose();
                panorama = null;
            }
            if (headerView != null)
            {
                headerView.Dispose();
                headerView = null;
            }
            streetViewLoadedSignal?.Dispose();
            if (streetViewListener != null)
            {
                streetViewListener.Dispose();
                streetViewListener = null;
            }
            bundle = null;
            base.Dispose();
        }
    }
}
