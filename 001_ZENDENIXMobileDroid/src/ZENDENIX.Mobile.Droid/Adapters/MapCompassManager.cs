/*
 * Keeps a map's orientation in one of two modes, North and User, and keeps two image buttons in
 * step with it. Setting OrientationMode is the one switch. User subscribes to the bearing service
 * and turns both the map and the compass needle on each reading. North unsubscribes and turns the
 * map back to bearing 0. The constructor reads the mode from a saved Bundle, and
 * OnSaveInstanceState writes it under the same key. The nearby button's icon depends on whether
 * the cached GPS location lies inside the visible map region.
 */
using System;
using Android.OS;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using Android.Gms.Maps.Model;
using ZENDENIX.Mobile.Shared;
using ZENDENIX.Mobile.Shared.Sdk;

namespace ZENDENIX.Mobile.Droid.Adapters
{
    public class MapCompassManager
    {
        /// <summary>
        /// The constructor and OnSaveInstanceState must both use this key, or the mode is lost when
        /// the view is recreated.
        /// </summary>
        private const string EXTRA_ORIENTATION_MODE = "zendenix:map_orientation_mode";

        private MapAdapterBundle bundle;
        private ImageButton nearbyButton, compassButton;
        private MapOrientationMode orientationMode;
        private IBearingService bearingService;
        private bool isBlue;

        /// <summary>
        /// Missing button ids fall back to the default layout ids. The mode is set through the
        /// property, so restoring User starts bearing tracking at once, and North turns the map to
        /// 0 and refreshes the marker icon. The bundle's MovementManager and MarkerManager must
        /// therefore exist before construction.
        /// </summary>
        public MapCompassManager(View layoutView, MapAdapterBundle bundle, Bundle savedInstanceState, bool isBlue = false, int? nearbyButtonResourceId = null, int? compassButtonResourceId = null)
        {
            this.bundle = bundle;
            nearbyButton = layoutView.FindViewById<ImageButton>(nearbyButtonResourceId ?? Resource.Id.btn_nearby);
            compassButton = layoutView.FindViewById<ImageButton>(compassButtonResourceId ?? Resource.Id.btn_north);
            this.isBlue = isBlue;
            
            OrientationMode = savedInstanceState == null ? MapOrientationMode.North : savedInstanceState.GetEnum(EXTRA_ORIENTATION_MODE, MapOrientationMode.North);
        }

        /// <summary>
        /// From North the mode becomes User only when the cached location is inside the visible
        /// region. Otherwise the mode stays North, the location icon is shown and a nearby search
        /// runs through the plugin. The analytics event is logged in both North branches but not
        /// when switching back.
        /// </summary>
        public void ToggleMode()
        {
            if (OrientationMode == MapOrientationMode.North)
            {
                if (IsUserWithinMapBounds)
                {
                    // The buttons are updated before the mode changes. If the compass fails to
                    // connect, the North update inside StartBearingTracking then runs last and
                    // wins.
                    UpdateButtons(MapOrientationMode.User, false);
                    OrientationMode = MapOrientationMode.User;
                }
                else
                {
                    UpdateButtons(MapOrientationMode.North, true);
                    SearchNearby();
                }

                ServiceLocator.Get<Shared.IAnalyticsService>().Event(new Shared.AnalyticsEvent("Map Compass Mode Enabled"), true);
            }
            else
            {
                OrientationMode = MapOrientationMode.North;
                UpdateButtons(MapOrientationMode.North, IsUserWithinMapBounds);
            }
        }

        /// <summary>
        /// The compass button shows only in User mode. In North the nearby icon is plain when the
        /// user is outside the map bounds, and otherwise the location icon in its blue or default
        /// form, chosen by isBlue.
        /// </summary>
        public void UpdateButtons(MapOrientationMode orientationMode, bool isUserWithinMapBounds)
        {
            if (orientationMode == MapOrientationMode.User)
            {
                nearbyButton.SetImageResource(Resource.Drawable.button_icon_nearby_on);
                compassButton.Visibility = ViewStates.Visible;
            }
            else
            {
                nearbyButton.SetImageResource(isUserWithinMapBounds
                    ? isBlue ? Resource.Drawable.button_icon_nearby_location_blue : Resource.Drawable.button_icon_nearby_location
                    : Resource.Drawable.button_icon_nearby
                );
                compassButton.Visibility = ViewStates.Gone;
            }
        }

        public void UpdateButtonVisibility(bool isVisible)
        {
            nearbyButton.Visibility = isVisible ? ViewStates.Visible : ViewStates.Gone;
            // The compass also needs User mode, so reshowing the buttons in North keeps it hidden.
            compassButton.Visibility = isVisible && OrientationMode == MapOrientationMode.User ? ViewStates.Visible : ViewStates.Gone;
        }

        private void RotateCompassNeedle(float bearing)
        {
            // Skips readings that arrive after the button is gone or its Java peer has been
            // released.
            if (compassButton == null || !compassButton.Handle.IsValid())
                return;

            // Post moves the work onto the view's UI thread. Cancelling first lets a new reading
            // replace an unfinished 500 ms rotation.
            compassButton.Post(() =>
            {
                compassButton.Animate().Cancel();
                compassButton.Animate()
                             .Rotation(AdjustBearingForCurrentPosition(bearing))
                             .SetInterpolator(new AccelerateDecelerateInterpolator())
                             .SetDuration(500);
            });
        }

        /// <summary>
        /// Picks the short way round. With the current rotation at 10 and a target of 350, the
        /// difference is 340, which exceeds 180, so the method returns -10 and the needle turns 20
        /// degrees. Differences of 180 or less pass through unchanged.
        /// </summary>
        private float AdjustBearingForCurrentPosition(float bearing)
        {
            var currentPosition = compassButton.Rotation;
            if (Math.Abs(bearing - currentPosition) > 180)
                return bearing - 360;
            else
                return bearing;
        }

        private void SearchNearby()
        {
            bundle.ChangeStateManager.ToggleRedoSearchButtonVisibility(false);
            bundle.Plugin.QueryNearby();
        }

        public MapOrientationMode OrientationMode
        {
            get { return orientationMode; }
            // Every assignment acts, even when the value is unchanged.
            set
            {
                orientationMode = value;
                if (value == MapOrientationMode.User)
                {
                    StartBearingTracking();
                }
                else
                {
                    StopBearingTracking();
                    bundle.MovementManager.AnimateToBearing(0);
                }
            }
        }

        private void StartBearingTracking()
        {
            if (bearingService == null)
            {
                bearingService = ServiceLocator.Get<IBearingService>();
            }

            // The handler is attached before Connect. On failure, setting North runs
            // StopBearingTracking, which detaches the handler and disconnects.
            bearingService.BearingChanged += BearingChanged;
            if (!bearingService.Connect())
            {
                ApplicationContext.Activity.NotificationDialogBuilder().Error("Unable to find compass hardware", ToastLength.Short);
                OrientationMode = MapOrientationMode.North;
                UpdateButtons(MapOrientationMode.North, IsUserWithinMapBounds);
            }
            else
            {
                bundle.MarkerManager.UpdateCurrentMarkerIcon();
            }
        }

        public void StopBearingTracking()
        {
            // If the service was never fetched, only the marker icon is refreshed.
            if (bearingService != null)
            {
                bearingService.BearingChanged -= BearingChanged;
                bearingService.Disconnect();
            }
            bundle.MarkerManager.UpdateCurrentMarkerIcon();
        }

        private void BearingChanged(object sender, float bearing)
        {
            bundle.MovementManager.AnimateToBearing(bearing);
            RotateCompassNeedle(GetNeedleBearing(bearing));
        }

        /// <summary>
        /// The needle turns against the map, so a map bearing of 90 gives a needle at 270, and 0
        /// stays 0 rather than becoming 360.
        /// </summary>
        private float GetNeedleBearing(float mapBearing)
            => mapBearing == 0 ? 0 : 360 - mapBearing;

        public bool IsUserWithinMapBounds
        {
            get
            {
                var bounds = CurrentMapBounds;
                return bounds != null && bounds.ContainsCentroid(GpsHelper.CachedLocation);
            }
        }

        private GeoRectangleModel CurrentMapBounds
        {
            get
            {
                // Returns null when the map or view is missing or released, or when the view has
                // no width yet. Any null makes IsUserWithinMapBounds false.
                if (bundle.Map != null && bundle.Map.Handle.IsValid() &&
                    bundle.MapView != null && bundle.MapView.Handle.IsValid())
                {
                    return bundle.MapView.Width > 0
                        ? bundle.Map.Projection.VisibleRegion.ToGeoRectangleModel()
                        : null;
                }
                else
                {
                    return null;
                }
            }
        }

        public void OnSaveInstanceState(Bundle savedInstanceState)
        {
            savedInstanceState.PutEnum(EXTRA_ORIENTATION_MODE, OrientationMode);
        }
    }
}
