/*
 * Lets the user pick walking or driving, a travel time and, for driving, a day and hour, then
 * draws the reachable area returned by the server on a map and, on apply, publishes a property or
 * school search limited to that area. Initialize ties the map view to the fragment lifecycle,
 * requests the map asynchronously and, on first creation only, shows either an intro dialog or the
 * mode picker. MapInitialize then wires the events, moves the camera to the bundle's location and
 * updates the seek bar. All choices live in the bundle, and UpdatePolygon uses a request counter
 * so only the newest server response is drawn.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using ZENDENIX.Mobile.Droid.Activities;
using ZENDENIX.Mobile.Droid.Adapters;
using ZENDENIX.Mobile.Shared;
using ZENDENIX.Mobile.Shared.Sdk;

namespace ZENDENIX.Mobile.Droid.Fragments
{
	public class MapActionsTravelTimeFragment : DataFragmentBase<MapActionsTravelTimeFragmentBundle>
	{
		private TouchMapView mapView;
		private GoogleMap googleMap;
		private Marker marker;
		private Polygon polygon;
		private SeekBar seekBar;
		/// <summary>
		/// Incremented for each polygon request; a response is drawn only if this still equals the
		/// id it was started with.
		/// </summary>
		private int polygonRequestId;

		public override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
			layoutResourceId = Resource.Layout.map_actions_travel_time_fragment;
		}

		protected override void Initialize(Bundle savedInstanceState)
		{
			mapView = layoutView.FindViewById<TouchMapView>(Resource.Id.map);
			seekBar = layoutView.FindViewById<SeekBar>(Resource.Id.seekBar);
			layoutView.FindViewById<ViewGroup>(Resource.Id.checkPermissionsDialog)
				.SetBackgroundResource(Theme.MapActionsBackgroundColorId);
			layoutView.FindViewById<ViewGroup>(Resource.Id.pickTravelTimeMode)
				.SetBackgroundResource(Theme.MapActionsBackgroundColorId);
			LifetimeListeners.Add(new MapViewLifetimeListener(mapView));
			// Works together with the OnView* calls in the lifecycle overrides below.
			this.OnViewInitialize(savedInstanceState);

			MapsInitializer.Initialize(Activity);
			var mapReadyListener = new MapReadyListener();
			mapReadyListener.MapReady += MapInitialize;
			mapView.GetMapAsync(mapReadyListener);
			// Panels are chosen only when not restoring: the intro dialog if it was never
			// dismissed with the checkbox ticked, otherwise the mode picker.
			if (savedInstanceState == null)
			{
				var dialogViewed = ApplicationContext.Activity.CustomDialogBuilder().DialogViewed(DialogKey.MapActionsTravelTime);
				if (!dialogViewed)
					layoutView.FindViewById<ViewGroup>(Resource.Id.checkPermissionsDialog).Visibility = ViewStates.Visible;
				else
					layoutView.FindViewById<ViewGroup>(Resource.Id.pickTravelTimeMode).Visibility = ViewStates.Visible;
			}
		}

		/// <summary>
		/// Events are wired here rather than in Initialize because some handlers use googleMap,
		/// which is only available once the map is ready.
		/// </summary>
		private void MapInitialize(object sender, GoogleMap googleMap)
		{
			this.googleMap = googleMap;
			SetupEvents();
			if (data.Location != null && googleMap != null)
				googleMap.MoveCamera(CameraUpdateFactory.NewLatLngZoom(data.Location.ToLatLng(), data.Zoom));
			UpdateSeekBar();
		}

		protected virtual void SetupEvents()
		{
			layoutView.FindViewById<Button>(Resource.Id.dialogOkButton).Click += (sender, e) =>
			{
				// Recording the dialog as viewed makes later visits go straight to the mode
				// picker.
				if (layoutView.FindViewById<CheckBox>(Resource.Id.dialogViewedCheckBox).Checked)
					ApplicationContext.Activity.CustomDialogBuilder().AddDialogViewed(DialogKey.MapActionsTravelTime);
				layoutView.FindViewById<ViewGroup>(Resource.Id.checkPermissionsDialog).Visibility = ViewStates.Gone;
				layoutView.FindViewById<ViewGroup>(Resource.Id.pickTravelTimeMode).Visibility = ViewStates.Visible;
			};
			layoutView.FindViewById<Button>(Resource.Id.walkButton).Click += (sender, e) =>
			{
				layoutView.FindViewById<ViewGroup>(Resource.Id.pickTravelTimeMode).Visibility = ViewStates.Gone;
				// Only one flag is set here; ShowPick clears both before the picker is shown
				// again, so at most one mode is active.
				data.ShowingWalkTime = true;
				UpdateMode(true);
			};
			layoutView.FindViewById<Button>(Resource.Id.drivingButton).Click += (sender, e) =>
			{
				layoutView.FindViewById<ViewGroup>(Resource.Id.pickTravelTimeMode).Visibility = ViewStates.Gone;
				data.ShowingDriveTime = true;
				UpdateMode(true);
			};
			layoutView.FindViewById<Button>(Resource.Id.cancelButton).Click += (sender, e) =>
			{
				NavigationHelper.Back(false, false);
			};
			layoutView.FindViewById<ImageButton>(Resource.Id.markerPosition).Click += (sender, e) =>
			{
				// A null location leaves the location, camera, marker and polygon unchanged; on
				// success the current zoom is kept.
				var currentLocation = GpsHelper.GetCurrentLocation(true);
				{
					if (currentLocation != null)
					{
						data.Location = currentLocation;
						googleMap.AnimateCamera(CameraUpdateFactory.NewLatLngZoom(currentLocation.ToLatLng(), googleMap.CameraPosition.Zoom));
						UpdateMarker();
						UpdatePolygon();
					}
				}
			};
			googleMap.MarkerDragEnd += (sender, e) =>
			{
				data.Location = e.Marker.Position.ToGeoPointModel();
				googleMap.AnimateCamera(CameraUpdateFactory.NewLatLngZoom(e.Marker.Position, googleMap.CameraPosition.Zoom));
				UpdatePolygon();
			};
			var dayAndTime = layoutView.FindViewById<TextView>(Resource.Id.dayAndTime);
			dayAndTime.Text = GetDayAndTime();
			dayAndTime.Click += (sender, e) =>
			{
				var dialog = new MapActionsTravelTimeDayTimeDialog(Context, data);
				dialog.Selected += (sender2, e2) =>
				{
					dayAndTime.Text = GetDayAndTime();
					UpdatePolygon();
				};
				dialog.Show();
			};
			// Max 9 gives ten positions, indices 0 to 9, which GetTravelTimeInMinutes maps to
			// minutes.
			seekBar.Max = 9;
			// Only release of the thumb triggers a request, so one drag sends one polygon request.
			seekBar.StopTrackingTouch += (sender, e) =>
			{
				data.SeekBarIndex = e.SeekBar.Progress;
				UpdateSeekBar();
				UpdatePolygon();
			};
			layoutView.FindViewById<Button>(Resource.Id.buttonBack).Click += (sender, e) =>
			{
				NavigationHelper.Back(false, false);
			};
			layoutView.FindViewById<Button>(Resource.Id.buttonApply).Click += (sender, e) =>
			{
				Apply();
			};
		}

		/// <summary>
		/// The day and time row applies only to driving. The action bar is rebuilt because its
		/// layout depends on the mode. ShowPick passes false because no mode is active then.
		/// </summary>
		private void UpdateMode(bool refreshMap)
		{
			layoutView.FindViewById<TextView>(Resource.Id.textViewDayAndTime).Visibility =
				layoutView.FindViewById<TextView>(Resource.Id.dayAndTime).Visibility =
				data.ShowingDriveTime ? ViewStates.Visible : ViewStates.Gone;
			layoutView.FindViewById<TextView>(Resource.Id.textViewDriveTime).Text =
				data.ShowingWalkTime ? "Walk Time:" : "Drive Time:";
			var actionBar = Activity.ActionBar;
			UpdateActionBarView(actionBar);
			SetupDefaultActionBarEvents(actionBar);
			SetupCustomActionBarEvents(actionBar);
			UpdateActionBarColor();
			if (refreshMap)
			{
				UpdateMarker();
				UpdatePolygon();
			}
		}

		private void UpdateSeekBar()
		{
			layoutView.FindViewById<TextView>(Resource.Id.textViewDriveTimeUsed).Text = GetTravelTimeLabel();
			seekBar.ProgressDrawable = ResourceHelper.GetDrawable(Resource.Drawable.travel_time_drive_time_full);
			seekBar.SetThumb(ResourceHelper.GetDrawable(data.SeekBarIndex == 0 ? Resource.Drawable.travel_time_thumb : Resource.Drawable.travel_time_drive_time_less_than));
		}

		/// <summary>
		/// The old marker is removed first, so while no mode is active the map shows no marker.
		/// Otherwise a person icon is used for walking and a car icon for driving.
		/// </summary>
		private void UpdateMarker()
		{
			if(marker != null)
				marker.Remove();
			if (!data.ShowingDriveTime && !data.ShowingWalkTime) return;
			var markerIcon = BitmapDescriptorFactory.FromBitmap(BitmapFactory.DecodeResource(ApplicationContext.Activity.Resources, data.ShowingWalkTime ? Resource.Drawable.changed_person_marker : Resource.Drawable.changed_car_top_marker));
			googleMap.TryPlaceMarker(data.Location, markerIcon, 1f, true, out marker);
		}

		/// <summary>
		/// Polygons stay null until UpdatePolygon receives a non-empty response. The search message
		/// is published without waiting, then the screen goes back.
		/// </summary>
		private void Apply()
		{
			if (data.Polygons == null)
			{
				TaskActionsDroid.ToastError("No polygon exists to search on.");
				return;
			}
			Analytics.Event(new AnalyticsEvent
			{
				Action = "Map Actions Travel Time Searched",
				Attributes = new Dictionary<string, string>
				{
					["Type"] = data.IsPropertySearch ? "Property" : "School",
					["Search Type"] = data.ShowingWalkTime ? "Walk" : "Drive",
				}
			}, true);
			if (data.IsPropertySearch)
			{
				var criteria = PropertySearchCriteriaBuilder.BuildForSearchBySearchArea(data.Polygons, data.PropertySearchCriteria, true);
				var message = new PropertySearchCriteriaModelMessage(this, data.InstanceId, criteria);
				message.SearchContext.IncludeSearchArea = true;
				message.SearchContext.ShowSearchAreaPolygon = true;
				MessageHub.PublishAsync(message);
			}
			else
			{
				var criteria = SchoolSearchRequestUtilities.ForKnownSearch(data.Polygons, data.SearchCriteriaId);
				var message = new SchoolSearchRequestMessage(this, data.InstanceId, criteria);
				message.SearchContext.ShowSearchAreaPolygon = true;
				MessageHub.PublishAsync(message);
			}
			NavigationHelper.Back(false, false);
		}

		/// <summary>
		/// Times and day/hour come from the bundle; day and hour are sent only for driving, and the
		/// mode argument is 1 for walk and 2 for drive. Example: index 4, driving, Tuesday 17:00
		/// sends 30 minutes, 2, 17 and mode 2.
		/// </summary>
		private void UpdatePolygon()
		{
			if (IsDestroyed)
				return;
			var requestId = ++polygonRequestId;
			Task.Run(async () =>
			{
				var response = await DataSdk.Maps.GetMapToolDriveTimePolygonAsync(data.Location, GetTravelTimeInMinutes(), data.ShowingDriveTime ? data.DayOfWeek : null, data.ShowingDriveTime ? data.HourOfDay : null, data.ShowingWalkTime ? 1 : 2, cts.Token);
				if (response == null || data == null) return;
				var points = response.Polygons.SelectMany(p => p.Points).ToList();
				// A null response or an empty point list keeps the previous polygon, stored
				// polygons and camera.
				if (!points.Any()) return;
				RunOnUi(() =>
				{
					// If the slider moves twice, the earlier response arriving late is dropped
					// because the counter has already advanced.
					if (requestId != polygonRequestId) return;
					data.Polygons = response.Polygons;
					if (polygon != null)
						polygon.Remove();
					var parameters = new PolygonParameters();
					// The using blocks dispose the Java option and point wrappers once the polygon
					// has been added.
					using (var options = new PolygonOptions()
						.InvokeFillColor(parameters.FillColor)
						.InvokeStrokeColor(parameters.StrokeColor)
						.InvokeStrokeWidth(parameters.StrokeWidth))
					{
						foreach (var point in points)
						{
							using (var latLng = point.ToLatLng())
							{
								options.Add(latLng);
							}
						}
						polygon = googleMap.AddPolygon(options);
					}
					var boundsBuilder = new LatLngBounds.Builder();
					foreach (var point in points)
						boundsBuilder.Include(point.ToLatLng());
					var bounds = boundsBuilder.Build();
					var activity = ApplicationContext.Activity;
					var width = activity.Resources.DisplayMetrics.WidthPixels;
					var height = activity.Resources.DisplayMetrics.HeightPixels;
					// The padding is 15% of the screen width; on a 1080 px wide screen that is 162
					// px.
					var padding = (int)(width * 0.15);
					var update = CameraUpdateFactory.NewLatLngBounds(bounds, width, height, padding);
					googleMap.AnimateCamera(update);
				});
			});
		}

		/// <summary>
		/// An index outside 0 to 9 falls back to 5 minutes, the same as index 0.
		/// </summary>
		private int GetTravelTimeInMinutes()
		{
			switch (data.SeekBarIndex)
			{
				case 0:
					return 5;
				case 1:
					return 10;
				case 2:
					return 15;
				case 3:
					return 20;
				case 4:
					return 30;
				case 5:
					return 40;
				case 6:
					return 50;
				case 7:
					return 60;
				case 8:
					return 90;
				case 9:
					return 120;
				default:
					return 5;
			}
		}

		/// <summary>
		/// Must stay in step with GetTravelTimeInMinutes; for example index 7 is 60 minutes and
		/// reads "1 hr".
		/// </summary>
		private string GetTravelTimeLabel()
		{
			switch (data.SeekBarIndex)
			{
				case 0:
					return "5 min";
				case 1:
					return "10 min";
				case 2:
					return "15 min";
				case 3:
					return "20 min";
				case 4:
					return "30 min";
				case 5:
					return "40 min";
				case 6:
					return "50 min";
				case 7:
					return "1 hr";
				case 8:
					return "1.5 hrs";
				case 9:
					return "2 hrs";
				default:
					return "5 min";
			}
		}

		/// <summary>
		/// If either value is missing, both are filled from the current local time, so later
		/// driving requests always carry a day and an hour. The hour is shown on a 12-hour clock: 0
		/// gives 12am, 12 gives 12pm, 17 gives 5pm and 9 gives 9am.
		/// </summary>
		private string GetDayAndTime()
		{
			if (!data.DayOfWeek.HasValue || !data.HourOfDay.HasValue)
			{
				data.DayOfWeek = (int)DateTime.Now.DayOfWeek;
				data.HourOfDay = DateTime.Now.Hour;
			}
			var day = "";
			if (data.DayOfWeek.HasValue)
			{
				switch (data.DayOfWeek)
				{
					case 0:
						day = "Sunday";
						break;
					case 1:
						day = "Monday";
						break;
					case 2:
						day = "Tuesday";
						break;
					case 3:
						day = "Wednesday";
						break;
					case 4:
						day = "Thursday";
						break;
					case 5:
						day = "Friday";
						break;
					case 6:
						day = "Saturday";
						break;
				}
			}
			return $"{day}, {(data.HourOfDay == 0 ? 12 : data.HourOfDay > 12 ? (data.HourOfDay - 12) : data.HourOfDay)}{(data.HourOfDay >= 12 ? "pm" : "am")}";
		}

		public override void OnSaveInstanceState(Bundle outState)
		{
			this.OnViewSaveInstanceState(outState);
			if (googleMap != null)
			{
				// The camera position is saved next to the map view's own state.
				var cameraState = MapCameraState.FromCameraPosition(googleMap.CameraPosition);
				outState.PutObject(cameraState);
			}
			base.OnSaveInstanceState(outState);
		}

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

		protected override void UpdateActionBarView(ActionBar actionBar)
		{
			actionBar.SetCustomView(data.ShowingWalkTime ? Resource.Layout.actionbar_travel_time_walking :
				data.ShowingDriveTime ? Resource.Layout.actionbar_travel_time_driving : Resource.Layout.actionbar_travel_time_pick_mode);
		}

		protected override void SetupCustomActionBarEvents(ActionBar actionBar)
		{
			base.SetupCustomActionBarEvents(actionBar);
			// These buttons exist only in the walking and driving layouts, and both return to the
			// mode picker.
			if (data.ShowingWalkTime || data.ShowingDriveTime)
			{
				actionBar.CustomView.FindViewById<CachedImageView>(Resource.Id.actionBarDrivingButton).Click += (sender, e) =>
				{
					ShowPick();
				};
				actionBar.CustomView.FindViewById<CachedImageView>(Resource.Id.actionBarWalkButton).Click += (sender, e) =>
				{
					ShowPick();
				};
			}
		}

		private void ShowPick()
		{
			// Clearing both flags changes the action bar layout, but because UpdateMode(false) is
			// used, the marker and polygon stay until a new mode is picked.
			data.ShowingWalkTime = data.ShowingDriveTime = false;
			UpdateMode(false);
			layoutView.FindViewById<ViewGroup>(Resource.Id.pickTravelTimeMode).Visibility = ViewStates.Visible;
		}
	}

	/// <summary>
	/// Carries every choice across calls: DayOfWeek uses 0 for Sunday through 6 for Saturday,
	/// HourOfDay ranges from 0 to 23, SeekBarIndex ranges from 0 to 9, and Polygons holds the last
	/// polygons the server returned.
	/// </summary>
	public class MapActionsTravelTimeFragmentBundle : FragmentBundle
	{
		public bool IsPropertySearch { get; set; }
		public Guid InstanceId { get; set; }
		public long SearchCriteriaId { get; set; }
		public PropertySearchCriteriaModel PropertySearchCriteria { get; set; }
		public GeoPointModel Location { get; set; }
		public float Zoom { get; set; }
		public bool ShowingWalkTime { get; set; }
		public bool ShowingDriveTime { get; set; }
		public int? DayOfWeek { get; set; }
		public int? HourOfDay { get; set; }
		public int SeekBarIndex { get; set; }
		public List<GeoPolygonModel> Polygons { get; set; }
	}
}
