/*
 * Builds and owns the Android map screen. The constructor fills a shared MapAdapterBundle, creates
 * the movement, change-state, compass and traffic managers, has the plugin create its marker,
 * actions and draw managers, and then asks for the GoogleMap asynchronously. When the map arrives,
 * OnMapReady stores it in the bundle, attaches camera, touch and drawing handlers to the managers,
 * applies the user settings and raises MapReady. RemoveEvents detaches those handlers on the UI
 * thread, and Dispose tears down the managers and the map before clearing the bundle.
 */
using System;
using Android.Content;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.Runtime;
using Android.Views;
using ZENDENIX.Mobile.Shared;
using DroidView = Android.Views.View;
using System.Threading;
using ZENDENIX.Mobile.Shared.Sdk;

namespace ZENDENIX.Mobile.Droid.Adapters
{
    public class MapAdapter : DisposableBase
    {
        /// <summary>
        /// Manual-reset, so once OnMapReady sets it, it stays signaled.
        /// </summary>
        readonly EventWaitHandle mapLoadedSignal = new EventWaitHandle(false, EventResetMode.ManualReset);

        public MapAdapter(IMapPlugin plugin, DroidView layoutView, Android.OS.Bundle savedInstanceState)
        {
            // The bundle is assigned to this adapter and the plugin before any manager is built,
            // because MapChangeStateManager reads adapter.Bundle in its constructor.
            plugin.AdapterBundle = Bundle = new MapAdapterBundle
            {
                Plugin = plugin,
                LayoutView = layoutView,
                MapView = layoutView.FindViewById<TouchMapView>(Resource.Id.mapView)
            };
            Bundle.MovementManager = new MapMovementManager(Bundle);
            Bundle.ChangeStateManager = new MapChangeStateManager(this);
            plugin.CreateMarkerManager(Bundle);
            plugin.CreateActionsManager(this);
            plugin.CreateDrawManager(this);
            Bundle.CompassManager = new MapCompassManager(layoutView, Bundle, savedInstanceState);
            Bundle.TrafficCountDetailsManager = new TrafficCountDetailsManager(layoutView, !ScreenHelper.IsTablet);
            // Runs last, so the managers whose handlers SetupEvents attaches already exist when
            // the map callback arrives.
            SetupMap();
        }

        void SetupMap()
        {
            MapsInitializer.Initialize(ApplicationContext.Activity);
            readyListener = new MapReadyListener();
            readyListener.MapReady += OnMapReady;
            Bundle.MapView.GetMapAsync(readyListener);
        }

        public EventHandler MapReady { get; set; }

        bool isConfigured = false;

        MapReadyListener readyListener;

        void OnMapReady(object sender, GoogleMap googleMap)
        {
            // isConfigured keeps a repeated callback from subscribing the handlers twice. The
            // Bundle check skips a callback that arrives after Dispose has cleared it.
            if (!isConfigured && Bundle != null)
            {
                Bundle.Map = googleMap;
                
                SetupEvents();

                DroidUserSettings settings = AuthContext.Settings as DroidUserSettings;
                googleMap.ApplySettings(settings);
                mapLoadedSignal.Set();
                MapReady?.Invoke(this, new EventArgs());
                isConfigured = true;

                // Once the map exists, the compass buttons start in north-up mode.
                Bundle.CompassManager.UpdateButtons(MapOrientationMode.North, Bundle.CompassManager.IsUserWithinMapBounds);
            }
        }

        void SetupEvents()
        {
            if (Bundle != null)
            {
                Bundle.Map.CameraChange += Bundle.ChangeStateManager.OnMapCameraChange;
                Bundle.MapView.MapTouched += Bundle.ChangeStateManager.OnMapViewTouched;
                Bundle.MapView.DrawingPointCreated += Bundle.Plugin.DrawManager.OnDrawingPointCreated;
            }
        }
        
        public void UpdateEnabled(bool enabled)
        {
            Bundle.Map.UiSettings.ScrollGesturesEnabled = enabled;
            var button = Bundle.LayoutView.FindViewById<CachedImageView>(Resource.Id.findMeButton);
            // While interaction is off, the find-me button is hidden from the layout rather than
            // only disabled.
            if (button != null) button.Visibility = enabled ? ViewStates.Visible : ViewStates.Gone;

            Bundle.CompassManager.UpdateButtonVisibility(enabled);
        }

        public void RemoveEvents()
        {
            ApplicationContext.Activity.RunOnUi(() =>
            {
                // Map stays null if the map never became ready, so only the camera handler needs
                // this guard.
                if (Bundle.Map != null)
                    Bundle.Map.CameraChange -= Bundle.ChangeStateManager.OnMapCameraChange;
                Bundle.MapView.MapTouched -= Bundle.ChangeStateManager.OnMapViewTouched;
                Bundle.MapView.DrawingPointCreated -= Bundle.Plugin.DrawManager.OnDrawingPointCreated;
            });
        }

        protected override void Dispose(bool isDisposing)
        {
            if (!Disposed && isDisposing)
            {
                if (Bundle.Plugin != null && Bundle.Plugin.EventManager != null && Bundle.LayoutView != null)
                {
                    Bundle.Plugin.EventManager.Dispose(Bundle.LayoutView);
                }
                if (Bundle.ChangeStateManager != null)
                {
                    Bundle.ChangeStateManager.Dispose();
                    Bundle.ChangeStateManager = null;
                }
                if (Bundle.MarkerManager != null)
                {
                    Bundle.MarkerManager.Dispose();
                }
                GoogleMap map = Bundle.Map;
                // Only a map whose Java handle is still valid is cleared and disposed.
                if (map != null && map.Handle.IsValid())
                {
                    map.Clear();
                    map.Dispose();
                }
            }
            // Cleared on every call, so after disposal Center, UpdateEnabled and RemoveEvents have
            // no bundle to read.
            Bundle = null;
            base.Dispose(isDisposing);
        }

        public MapAdapterBundle Bundle { get; set; }
        /// <summary>
        /// Center of the visible region, taken from the map projection; Map must already be set.
        /// </summary>
        public GeoPointModel Center => Bundle.Map.Projection.VisibleRegion.LatLngBounds.Center.ToGeoPointModel();
    }
}
