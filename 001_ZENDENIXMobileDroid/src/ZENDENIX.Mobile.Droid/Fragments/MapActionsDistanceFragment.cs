/*
 * Shows a map where the user picks a centre point and a search radius, then publishes a property
 * or school search limited to that circle. Initialize finds the views and asks for the map
 * asynchronously. Once MapInitialize receives the map, it hooks up the events and draws the pin,
 * the seek bar label and the radius circle. The user's choices live in the bundle `data`: the
 * centre, the seek bar index that GetRadiusInMiles turns into miles, and the search kind. Each
 * handler writes to `data` first and then redraws from it. Apply publishes the search message and
 * navigates back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using ZENDENIX.Mobile.Shared.Sdk;
using ZENDENIX.Mobile.Shared;
using ZENDENIX.Mobile.Droid.Controls;
using ZENDENIX.Mobile.Droid.Activities;
using Android.Graphics.Drawables;
using ZENDENIX.Mobile.Droid.Adapters;

namespace ZENDENIX.Mobile.Droid.Fragments
{
    public class MapActionsDistanceFragment : DataFragmentBase<MapActionsDistanceFragmentBundle>
    {
        #region Fields

        TouchMapView mapView;

        /// <summary>
        /// Null until the map callback runs, and SetupEvents and the Update methods use it
        /// directly, so they are only reached from MapInitialize onward.
        /// </summary>
        GoogleMap googleMap;
        /// <summary>
        /// These map objects are kept so each redraw can remove the previous one before adding its
        /// replacement. That leaves a single pin, circle and label on the map.
        /// </summary>
        Marker marker;
        Circle radiusCircle;
        Marker radiusLabelMarker;

        SeekBar seekBar;

        #endregion

        #region OnCreate

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            layoutResourceId = Resource.Layout.MapActionsDistance;
        }

        #endregion

        #region Initialize

        protected override void Initialize(Bundle savedInstanceState)
        {
            mapView = layoutView.FindViewById<TouchMapView>(Resource.Id.mapView);
            seekBar = layoutView.FindViewById<SeekBar>(Resource.Id.seekBar);

            layoutView.FindViewById<ViewGroup>(Resource.Id.messageViewContainer).SetBackgroundResource(Theme.MapActionsBackgroundColorId);

            LifetimeListeners.Add(new MapViewLifetimeListener(mapView));
            this.OnViewInitialize(savedInstanceState);
            // Initializes the Maps API so that BitmapDescriptorFactory and CameraUpdateFactory can
            // be used in the map callbacks below.
            MapsInitializer.Initialize(Activity);

            // The map arrives asynchronously, so everything that touches googleMap waits for
            // MapInitialize.
            var mapReadyListener = new Adapters.MapReadyListener();
            mapReadyListener.MapReady += MapInitialize;
            mapView.GetMapAsync(mapReadyListener);

            var customDialogBuilder = ApplicationContext.Activity.CustomDialogBuilder();
            // The help message appears only on a fresh creation, not a restore, and only if "don't
            // show again" was never saved for this dialog key.
            if (savedInstanceState == null && !customDialogBuilder.DialogViewed(DialogKey.MapActionsDistance))
                layoutView.FindViewById<ViewGroup>(Resource.Id.messageViewContainer).Visibility = Android.Views.ViewStates.Visible;
        }

        private void MapInitialize(object sender, GoogleMap googleMap)
        {
            this.googleMap = googleMap;

            SetupEvents();

            // The initial camera uses the stored zoom, but UpdateRadius below then animates the
            // camera to fit the circle.
            if (data.Location != null && googleMap != null)
                googleMap.MoveCamera(CameraUpdateFactory.NewLatLngZoom(data.Location.ToLatLng(), data.Zoom));

            // The pin is placed before the circle. UpdateRadius redraws the circle and its label
            // from data.Location and the current seek bar index.
            UpdateMarker();
            UpdateSeekBar();
            UpdateRadius();
        }

        protected virtual void SetupEvents()
        {
            layoutView.FindViewById<Button>(Resource.Id.btnMessageViewDismiss).Click += (sender, e) =>
            {
                // The "don't show again" choice is saved only when the box is ticked at dismissal.
                // Otherwise the message returns on the next fresh creation.
                if (layoutView.FindViewById<CheckBox>(Resource.Id.cbMessageViewDontShowAgain).Checked)
                    ApplicationContext.Activity.CustomDialogBuilder().AddDialogViewed(DialogKey.MapActionsDistance);

                layoutView.FindViewById<ViewGroup>(Resource.Id.messageViewContainer).Visibility = Android.Views.ViewStates.Gone;
            };

            layoutView.FindViewById<ImageButton>(Resource.Id.btnCurrentLocation).Click += (sender, e) =>
            {
                var currentLocation = GpsHelper.GetCurrentLocation(true);
                // When no location is returned, the centre, pin and circle stay as they were.
                if (currentLocation != null)
                {
                    data.Location = currentLocation;
                    // Recentres at the current zoom. UpdateRadius then starts its own animation to
                    // fit the circle.
                    googleMap.AnimateCamera(CameraUpdateFactory.NewLatLngZoom(currentLocation.ToLatLng(), googleMap.CameraPosition.Zoom));
                    UpdateMarker();
                    UpdateRadius();
                }
            };

            // The dragged pin is already at its new position, so only the stored centre and the
            // circle need updating.
            googleMap.MarkerDragEnd += (sender, e) =>
            {
                data.Location = e.Marker.Position.ToGeoPointModel();
                googleMap.AnimateCamera(CameraUpdateFactory.NewLatLngZoom(e.Marker.Position, googleMap.CameraPosition.Zoom));
                UpdateRadius();
            };

            // Seven positions, 0 to 6, which match the seven cases in GetRadiusInMiles.
            seekBar.Max = 6;
            // Reacts only when the finger is lifted, so the circle and camera are redrawn once per
            // drag rather than on every progress step.
            seekBar.StopTrackingTouch += (sender, e) =>
            {
                data.SeekBarIndex = e.SeekBar.Progress;
                UpdateSeekBar();
                UpdateRadius();
            };

            layoutView.FindViewById<Button>(Resource.Id.btnCancel).Click += (sender, e) =>
            {
                // Leaves without publishing any search.
                NavigationHelper.Back(false);
            };

            layoutView.FindViewById<Button>(Resource.Id.btnApply).Click += (sender, e) =>
            {
                Apply();
            };
        }

        #endregion

        #region Methods

        /// <summary>
        /// Example: at index 2 the label reads "5 miles", and at index 0 it reads "1 mile" with the
        /// red thumb; every other index uses the white thumb.
        /// </summary>
        private void UpdateSeekBar()
        {
            var seekBarText = layoutView.FindViewById<TextView>(Resource.Id.seekBarText);
            var radius = this.GetRadiusInMiles();
            seekBarText.Text = radius.ToString() + (radius == 1 ? " mile" : " miles");
            seekBar.ProgressDrawable = ResourceHelper.GetDrawable(Resource.Drawable.seek_progress_map);
            seekBar.SetThumb(ResourceHelper.GetDrawable(data.SeekBarIndex == 0 ? Resource.Drawable.red_marker : Resource.Drawable.white_marker));
        }

        private void UpdateMarker()
        {
            // The old pin is removed before a new one is placed at data.Location; the out
            // parameter stores the new pin for the next call.
            if (marker != null)
                marker.Remove();

            var icon = BitmapDescriptorFactory.FromBitmap(Android.Graphics.BitmapFactory.DecodeResource(ApplicationContext.Activity.Resources, Resource.Drawable.pin_map_location));

            googleMap.TryPlaceMarker(data.Location, icon, 1f, true, out marker);
        }

        /// <summary>
        /// Sends the analytics event, builds the search for the chosen kind with the current centre
        /// and radius, publishes it without awaiting, and returns to the previous screen at once.
        /// </summary>
        private void Apply()
        {
            #region Analytics

            Analytics.Event(new AnalyticsEvent
            {
                Action = "Map Actions Distance Searched",
                Attributes = new Dictionary<string, string>
                {
                    { "Type", data.IsPropertySearch ? "Property" : "School" }
                }
            }, true);

            #endregion

            var radius = GetRadiusInMiles();

            if (data.IsPropertySearch)
            {
                var searchCriteria = PropertySearchCriteriaBuilder.BuildForSearchByRadius(data.Location, data.PropertySearchCriteria, radius, true);
                PropertySearchCriteriaModelMessage message = new PropertySearchCriteriaModelMessage(this, data.InstanceId, searchCriteria);
                // Only the property search also sets IncludeSearchArea; the school search below
                // sets just ShowSearchAreaPolygon.
                message.SearchContext.IncludeSearchArea = true;
                message.SearchContext.ShowSearchAreaPolygon = true;
                MessageHub.PublishAsync(message); // intentionally left off the configured await, let it happen on whatever thread wants to do it
            }
            else
            {
                var searchCriteria = SchoolSearchRequestUtilities.ForKnownSearch(data.Location, data.SearchCriteriaId, radius);
                SchoolSearchRequestMessage message = new SchoolSearchRequestMessage(this, data.InstanceId, searchCriteria);
                message.SearchContext.ShowSearchAreaPolygon = true;
                MessageHub.PublishAsync(message); // intentionally left off the configured await, let it happen on whatever thread wants to do it
            }

            NavigationHelper.Back(false);
        }

        /// <summary>
        /// Draws the radius on the map and sets the camera 
        /// </summary>
        private void UpdateRadius()
        {
            var radius = GetRadiusInMiles();
            // Converts miles to meters, since CircleOptions takes its radius in meters. Example: 5
            // miles becomes 8046.7 m.
            var radiusInMeters = radius * 1609.34;

            if (radiusCircle != null)
                radiusCircle.Remove();

            var polygonParameters = new PolygonParameters();

            // The options object is disposed once AddCircle has used it.
            using (var circleOptions = new CircleOptions()
                .InvokeCenter(data.Location.ToLatLng())
                .InvokeRadius(radiusInMeters)
                .InvokeFillColor(polygonParameters.FillColor)
                .InvokeStrokeColor(polygonParameters.StrokeColor)
                .InvokeStrokeWidth(polygonParameters.StrokeWidth)
            )
            {
                radiusCircle = googleMap.AddCircle(circleOptions);
            }

            // The bounds are built from the points GeoHelper returns around the centre. This lets
            // the camera fit the whole circle rather than only its centre.
            var latLngBuilder = new LatLngBounds.Builder();
            var points = GeoHelper.GetPointsAroundCircle(radiusCircle.Center.ToGeoPointModel(), radius);
            foreach (var point in points)
                latLngBuilder.Include(point.ToLatLng());

            var latLngBounds = latLngBuilder.Build();
            var displayWidth = ApplicationContext.Activity.Resources.DisplayMetrics.WidthPixels;
            var displayHeight = ApplicationContext.Activity.Resources.DisplayMetrics.HeightPixels;
            // Example: a 1080-pixel-wide display gives 162 pixels of padding. The bounds update is
            // sized to the full display, not to the map view.
            var padding = (int)(displayWidth * 0.15); // offset from edges of the map in pixels
            var update = CameraUpdateFactory.NewLatLngBounds(latLngBounds, displayWidth, displayHeight, padding);
            googleMap.AnimateCamera(update);

            // The radius label is replaced the same way as the circle.
            if (radiusLabelMarker != null)
                radiusLabelMarker.Remove();

            var mapIconFactory = new MapIconFactory();
            var baseDrawable = ApplicationContext.Activity.GetDrawable(Resource.Drawable.map_blank_circle_label);
            var icon = BitmapDescriptorFactory.FromBitmap(mapIconFactory.CreateIcon(
                MapIconFactory.MapIconContainerType.CenterText,
                baseDrawable,
                radius.ToString() + "m",
                Resource.Color.buttonDarkText
                )
            );

            // The label sits at the point with index 315 of the list from GetPointsAroundCircle.
            // The list must hold at least 316 points, or this indexing throws.
            var positionIndex = 315;
            var center = points[positionIndex];

            googleMap.TryPlaceMarker(center, icon, 1f, true, out radiusLabelMarker);
        }

        /// <summary>
        /// Maps the seek bar index to miles: 0→1, 1→3, 2→5, 3→10, 4→15, 5→20, 6→25. Any other
        /// value, including negatives, falls to the default of 1.
        /// </summary>
        private int GetRadiusInMiles()
        {
            switch (data.SeekBarIndex)
            {
                case 0:
                default:
                    return 1;
                case 1:
                    return 3;
                case 2:
                    return 5;
                case 3:
                    return 10;
                case 4:
                    return 15;
                case 5:
                    return 20;
                case 6:
                    return 25;
            }
        }

        public override void OnSaveInstanceState(Bundle outState)
        {
            this.OnViewSaveInstanceState(outState);

            // The camera state is saved only after the map has loaded. Before that, outState holds
            // no camera entry.
            if (googleMap != null)
            {
                var cameraState = MapCameraState.FromCameraPosition(googleMap.CameraPosition);
                outState.PutObject(cameraState);
            }

            base.OnSaveInstanceState(outState);
        }

        /// <summary>
        /// The map view resumes after the fragment's base resume. In the pause, low-memory and
        /// destroy overrides below it is notified before the base call.
        /// </summary>
        public override void OnResume()
        {
            base.OnResume();
            this.OnViewResume();
        }

        public override void OnPause()
        {
            this.OnViewPause();
            base.OnPause();
        }

        public override void OnLowMemory()
        {
            this.OnViewLowMemory();
            base.OnLowMemory();
        }

        public override void OnDestroy()
        {
            this.OnViewDestroy();
            base.OnDestroy();
        }

        /// <summary>
        /// Replaces the action bar content with the shared cancel layout.
        /// </summary>
        protected override void UpdateActionBarView(ActionBar actionBar)
        {
            actionBar.SetCustomView(Resource.Layout.GenericActionBarCancelImageView);
        }

        #endregion
    }
}
