using System;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Generic;
using Android.OS;
using Android.Views;
using Android.App;
using Android.Widget;
using Microsoft.Extensions.DependencyInjection;
using ZENDENIX.Mobile.Shared;
using ZENDENIX.Mobile.Shared.Sdk;

namespace ZENDENIX.Mobile.Droid.Fragments
{
	public class TabletAmbientCompositeFragment : TabletPropertyResultsCompositeFragment
	{
		public TabletAmbientCompositeFragment () : base () {}
		public TabletAmbientCompositeFragment (CompositionContext context) : base (context) {}

		public override void OnActivityCreated (Bundle savedInstanceState)
		{
			base.OnActivityCreated (savedInstanceState);

			// handle map movement events specific to tablet layout
			FindFragmentByTag<TabletPropertyMapFragment> ().TouchCameraMoveEventsEnabled = true;
		}

		public override void SubscribeToMessages ()
		{
			base.SubscribeToMessages ();

			Subscriptions.Add<MapMovedMessage> (m => {
				if (m.CorrelationId == InstanceId)
					UpdateAmbientColumnDisplay (View, m.Content);
			});

			Subscriptions.Add<AmbientRefreshMessage> (m => {
				AmbientUtilities.InvalidateCache ();
				RequeryData ();
			});

			Subscriptions.Add<PropertyModeRefreshMessage> (async m => {
				// if we are on this screen and are receiving this message then that means
				// we need to do a full refresh which includes the search indicator
				AmbientUtilities.InvalidateCache ();
				await GetAmbientSearchTask ();
				RunOnUi (() => {
					layoutView.FindViewById<CachedImageView> (Resource.Id.ambientSearchIndicatorArrow).SetImageResource (Theme.AmbientSearchIndicatorArrowDrawableId);
				});
			});

			Subscriptions.Add<MapActionBarChangedMessage> (m => {
				RunOnUi (() => {
					var actionBar = Activity.ActionBar;
					if (actionBar != null && m.Content == UIEnums.PropertyMapActionBar.Default) {
						actionBar.SetCustomView (Resource.Layout.ActionBarMap);
						SetupDefaultActionBarEvents (actionBar);
						SetupCustomActionBarEvents (actionBar);
						UpdateActionBarColor ();
					}
				});
			});
		}

		protected override void Initialize(Bundle savedInstanceState)
		{
			SetupEvents();

			if (navigator != null && savedInstanceState == null) 
			{
				var savedLocation = data.CurrentLocation;
				GeoPointModel currentLocation = null;
				if (savedLocation != null)
					currentLocation = GpsHelper.GetCurrentLocation();
				
				// Only requery data if we dont have saved data or the 
				// current location did not change while away
				if (! data.ChangedLocation && 
					currentLocation != null && 
					savedLocation != null && 
					currentLocation.IsCloseTo(savedLocation)) 
					return;

				ResetSearch (true);
			}
		}

		protected override void AddNavigationColumns () 
		{	
			// Ambient column 
			var ambientCompositeFragment = new EmbeddedCompositeFragment {
				Type = CompositeFragmentType.Ambient,
				Layout = layoutView.FindViewById<FrameLayout> (Resource.Id.ambientLayout)
			};

			// Result Column 1
			var mapResultCompositeFragment = new EmbeddedCompositeFragment {
				Type = CompositeFragmentType.Map,
				Layout = layoutView.FindViewById<FrameLayout> (Resource.Id.resultsLayout)
			};

			var listResultsCompositeFragment = new EmbeddedCompositeFragment {
				Type = CompositeFragmentType.List,
				Layout = layoutView.FindViewById<FrameLayout> (Resource.Id.resultsLayout2)
			};

			var detailsDetailsCompositeFragment = new EmbeddedCompositeFragment {
				Type = CompositeFragmentType.Details,
				Layout = layoutView.FindViewById<FrameLayout> (Resource.Id.detailsLayout)
			};

			var trafficCountDetailsCompositeFragment = new EmbeddedCompositeFragment {
				Type = CompositeFragmentType.TrafficCountDetails,
				Layout = layoutView.FindViewById<FrameLayout> (Resource.Id.trafficCountDetailsLayout)
			};

			// --
			var ambientCompositeFragmentColumn = new CompositeFragmentNavigatorColumn (
				layoutView.FindViewById<RelativeLayout> (Resource.Id.ambientColumnLayout)
			);
			ambientCompositeFragmentColumn.AddFragment (ambientCompositeFragment);
			navigator.AddColumn (ambientCompositeFragmentColumn);

			var resultCompositeFragmentColumn1 = new CompositeFragmentNavigatorColumn (
				layoutView.FindViewById<RelativeLayout> (Resource.Id.resultsColumnLayout)
			);

			if (!ScreenHelper.IsXLarge && ScreenHelper.IsPortrait)
			{
				resultCompositeFragmentColumn1.AddFragment (mapResultCompositeFragment);
				resultCompositeFragmentColumn1.AddFragment(listResultsCompositeFragment);
			}
			else
			{
				resultCompositeFragmentColumn1.AddFragment (mapResultCompositeFragment);
			}

			navigator.AddColumn (resultCompositeFragmentColumn1); 


			var detailsCompositeFragmentColumn = new CompositeFragmentNavigatorColumn (
				layoutView.FindViewById<RelativeLayout> (Resource.Id.detailsColumnLayout)
			);
			if (!ScreenHelper.IsXLarge && ScreenHelper.IsPortrait)
			{
				detailsCompositeFragmentColumn.AddFragment (detailsDetailsCompositeFragment);
				detailsCompositeFragmentColumn.AddFragment (trafficCountDetailsCompositeFragment);
			}
			else
			{
				detailsCompositeFragmentColumn.AddFragment(listResultsCompositeFragment);
			}

			navigator.AddColumn (detailsCompositeFragmentColumn);

			if (ScreenHelper.IsXLarge || ScreenHelper.IsLandscape)
			{
				var drawerColumn = new CompositeFragmentNavigatorColumn (
					layoutView.FindViewById<RelativeLayout> (Resource.Id.detailsColumnLayout2)
				);
				drawerColumn.AddFragment (detailsDetailsCompositeFragment);
				drawerColumn.AddFragment (trafficCountDetailsCompositeFragment);
				navigator.AddColumn (drawerColumn);
			}
		}

		private void SetupEvents() 
		{
			// x button (clear property)
			layoutView.FindViewById<CachedImageView> (Resource.Id.ambientSearchIndicatorArrow).Click += (sender, e) => 
			{
				// if sliver showing, then we want to re-show ambient column 
				// while running a reset search and focusing on results map
				if (navigator.AmbientColumnDisplay == AmbientColumnDisplayMode.Sliver)
					ClearProperty(() => ResetSearch(false));
				else
					ClearProperty();
			};
			
			// toggle search column
			ScrollView.SwipedRight += (sender, e) =>  
			{
				// Show ambient column if user swipes right from possible left side menu gesture
				var leftBarThreshold = ScreenHelper.DpToPixels (10); // this value needs to be 
																	 // less than the gesture value set for
																	 // the menu control

				if(e.DownX <= leftBarThreshold)
				{
					ResetSearch(false); 
					e.Handled = true;
				}
			};

			// toggle search column
			ScrollView.SwipedLeft += (sender, e) => 
			{
				var leftBarThreshold = System.Convert.ToInt32(ApplicationContext.Activity.Resources.GetDimension(
					Resource.Dimension.embeddedMapLeftBarWidth)); 

				if (e.DownX <= leftBarThreshold)
				{
					UpdateAmbientColumnDisplay (layoutView, false);
					e.Handled=true;
				}
			};
		}

		private void UpdateAmbientColumnDisplay(View layoutView, bool show, Action visibleCallback = null) 
		{
			var vertFragment = FindFragmentByTag<TabletAmbientVerticalFragment> ();

			if (show) 
			{
				if(navigator.AmbientColumnDisplay != AmbientColumnDisplayMode.Visible)
				{
					disableMapMovement = true;
					RunOnUi (() => {
						// Toggle sliver visibility and hide search in this location button
						navigator.UpdateAmbientColumnDisplay(AmbientColumnDisplayMode.Visible, true, () => 
						{ 
							if (visibleCallback != null) visibleCallback ();
						});

						// Swap toggle button icon
						layoutView.FindViewById<CachedImageView> (Resource.Id.ambientSearchIndicatorArrow).SetImageResource (Theme.AmbientSearchIndicatorArrowDrawableId);
					});

					// Never disable ambient data auto refresh until search is initiated
					vertFragment.Data.AutoRefreshEnabled = true;
				}
				else if(visibleCallback  != null) visibleCallback();
			} 
			else 
			{
				if(navigator.AmbientColumnDisplay != AmbientColumnDisplayMode.Sliver)
				{
					disableMapMovement = true;
					RunOnUi (() => {
						// Toggle sliver visibility and hide search in this location button
						navigator.UpdateAmbientColumnDisplay (AmbientColumnDisplayMode.Sliver, true, null);

						// Swap toggle button icon
						layoutView.FindViewById<CachedImageView> (Resource.Id.ambientSearchIndicatorArrow).SetImageResource (Theme.AmbientSearchIndicatorArrowReloadDrawableId);
					});

					vertFragment.Data.AutoRefreshEnabled = false;
				}
			}

			// set column state
			data.AmbientColumnDisplay = show ? 
				AmbientColumnDisplayMode.Visible : 
				AmbientColumnDisplayMode.Sliver;
		}

		private void ResetSearch(bool maintainSortAndFilter, bool reloadAmbientColumn = true)
		{
			if (reloadAmbientColumn)
				UpdateAmbientColumnDisplay(layoutView, true, () => ResetSearchQuery(maintainSortAndFilter));
			else
				ResetSearchQuery(maintainSortAndFilter);
		}

		private void ResetSearchQuery(bool maintainSortAndFilter) 
		{
			// hide "Redo Search in this Location" button when resetting search
			FindFragmentByTag<TabletPropertyMapFragment>().HideRedoSearchButton();

			// resend original search results after toggling column bar
			RequeryData(maintainSortAndFilter: maintainSortAndFilter, callback: RunOnUiAction(() => 
			{
				// reset ambient column 
				var ambientFragment = FindFragmentByTag<TabletAmbientVerticalFragment> ();
				if(ambientFragment != null && ! maintainSortAndFilter)
					ambientFragment.ResetDefaults();
				
				// reset location state
				if(data != null)
					data.ChangedLocation = false;
			}));
		}

		/// <summary>
		/// Returns new tasks each time since everything is cancelled when the fragment 
		/// is no longer visible
		/// </summary>
		protected override List<DataTask> BuildDataTasks ()
		{
			var dataTasks = new List<DataTask>();

			if (!GpsHelper.PromptIfNoLocationOnce())
				return dataTasks;

			// Building the initial search will return an ambient object mapping to jut
			// the selected property
			var initialSearchCriteria = GetInitialSearchCriteria ();
			if (initialSearchCriteria != null) 
			{
				// retrieve any initial properties from explicit search
				Task<PropertySearchResponseView> search = GetSearchTask (initialSearchCriteria,
					new PropertySearchContext {
						ClearSelection = false,
						IncludeSearchArea = true 
				}, true);

				// add task
				dataTasks.Add(new DataTask
				{
					TaskFactory = () => search,
					Success = () => data.Update(search.Result, null)
				});
			}

			// retrieve ambient data for re-centered map on current or explicit location
			Task<AmbientData> ambientSearch = GetAmbientSearchTask ();
			dataTasks.Add(new DataTask
			{
				TaskFactory = () => ambientSearch
			});

			return dataTasks;
		}

		public void RequeryData 
		(GeoPointModel location = null, 
		bool maintainSortAndFilter = false, 
		Action callback = null) 
		{
			cts = new CancellationTokenSource ();
			TaskActionsDroid.LogExceptions(
				Task.Run (async () => 
			    {
					data.CurrentLocation = location ?? GpsHelper.GetCurrentLocation();

					if(data.CurrentLocation != null) {
					    // use zoom level specified by default but center on our updated location
                        var propSearchCriteria = 
							PropertySearchCriteriaBuilder.BuildForSearchByRadius(data.CurrentLocation, maintainSortAndFilter ? data.SearchResponse?.Criteria : null, null, true);

                        await GetSearchTask(propSearchCriteria,
                            new PropertySearchContext { ClearSelection = false, IncludeSearchArea = true }, false);
                        await GetAmbientSearchTask(callback);
                    }

                    else
                    	FindFragmentByTag<TabletAmbientVerticalFragment>().RefreshNoLocationMessage();
				},cts.Token)
			);
		}

		private async Task<AmbientData> GetAmbientSearchTask(Action callback = null) 
		{
			if (data == null)
				return null;

			var settings = AuthContext.Settings;
            data.CurrentLocation = GpsHelper.GetCurrentLocation();
            if (data.CurrentLocation != null) 
			{
                try 
				{
					var ambientData = await AmbientUtilities.GetAmbientDataAsync(PropertyMode, data.CurrentLocation, settings.SearchRadiusInMiles, cts.Token);
					MessageHub.PublishAsync(new AmbientDataChangedMessage(new object(), ambientData));
					if (callback != null) 
						callback();

					return ambientData;
				} 
				catch (Exception e) 
				{
					TaskActionsDroid.ProcessError(e);
					TaskActionsDroid.ToastError("Unable to retrieve data for your current location, please try typing in a location");
				}
			}

			return null;
		}

		protected override void Display()
		{
			// NOTE: this logic is specific to the tablet composite fragment
			if (!GpsHelper.CanGetLocation)
				FindFragmentByTag<TabletPropertyMapFragment>().ShowNoLocation = true;
		}

		public override void OnResume () 
		{
			base.OnResume ();

			Subscriptions.RemoveAndDispose (LOCATION_TOKEN_KEY);
			Subscriptions.Add<LocationChangedMessage> (LOCATION_TOKEN_KEY, m => {
				var vertFragment = FindFragmentByTag<TabletAmbientVerticalFragment> ();
				
				// If this screen is visible and loaded and auto refresh is enabled
				// tell the LSH to do another search when location changes
				if (!isLoading && vertFragment.Data.AutoRefreshEnabled)
					RequeryData (m.Content, true);
			});
		}

		public override void OnPause () 
		{
			Subscriptions.RemoveAndDispose (LOCATION_TOKEN_KEY);
			
			base.OnPause ();
		}

		protected override void UpdateActionBarView (ActionBar actionBar)
		{
			actionBar.SetCustomView (Resource.Layout.ActionBarMap);
		}

		protected override void SetupCustomActionBarEvents(ActionBar actionBar)
		{
			if (actionBar == null || navigator == null) return;

			var settings = AuthContext.Settings;
			var customView = actionBar.CustomView;
			var appNameImageView = customView.FindViewById<TextView> (Resource.Id.appName);
			var actionBar_settings = customView.FindViewById<ImageButton> (Resource.Id.action_settings);
			var actionBar_recentsActivity = customView.FindViewById<ImageButton> (Resource.Id.action_recents);
			var actionBar_saved = customView.FindViewById<ImageButton> (Resource.Id.action_saved);
			var actionBar_map = customView.FindViewById<Button> (Resource.Id.action_map);
			var actionBar_searchHere = customView.FindViewById<ImageButton> (Resource.Id.action_search_here);
			var actionBar_searchReset = customView.FindViewById<ImageButton> (Resource.Id.action_search_reset);

			appNameImageView.Visibility = ScreenHelper.IsPortrait && !ScreenHelper.IsXLarge ? ViewStates.Gone : ViewStates.Visible;

			// Set the settings icon to the default settings icon if any settings are changed from the default
			actionBar_settings.SetImageResource ((settings.HasDefaultValues ()) ? Resource.Drawable.ic_action_action_settings : Resource.Drawable.ic_action_action_settings_changed);
			actionBar_settings.Click += (sender, e) =>  { NavigationHelper.Redirect<SettingsFragment> (); };
			actionBar_recentsActivity.Click += (sender, e) =>  { NavigationHelper.Redirect<RecentActivityFragment> (); };
			actionBar_saved.Click += (sender, e) =>  { NavigationHelper.Redirect<SavedFragment> (); };
			UpdateMapListToggle (navigator.SearchResultsView == CompositeFragmentType.List, actionBar);
			actionBar_map.Click += (sender, e) =>  {
				UpdateMapListToggle (!(navigator.SearchResultsView == CompositeFragmentType.List), actionBar); 
				navigator.ToggleMapOrList ();
			};
			actionBar_searchHere.Click += (sender,e) => { ResetSearch(true, false); };
			actionBar_searchReset.Click += (sender, e) => { ResetSearch (false); };
		}

		private const string LOCATION_TOKEN_KEY = "location-token-key";
	}
}
