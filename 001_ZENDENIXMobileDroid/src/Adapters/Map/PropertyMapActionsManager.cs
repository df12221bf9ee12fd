/*
 * Specialises the map actions menu for property searches. AttachEvents wires the base buttons plus
 * schools, traffic counts and reload, then reopens the menu if the plugin data records that it was
 * open. ShowMenu and HideMenu keep that ShowingMapActions flag current, so a later AttachEvents
 * restores the same state. The code casts bundle.Plugin to PropertyMapPlugin and the marker
 * manager to PropertyMapMarkerManager, so it assumes both types.
 */
using System.Collections.Generic;
using Android.Gms.Maps.Model;
using Android.Graphics;
using Android.Text;
using Android.Views;
using Android.Widget;
using ZENDENIX.Mobile.Droid.Fragments;
using ZENDENIX.Mobile.Shared;
using ZENDENIX.Mobile.Shared.Sdk;
using static System.Convert;
using static ZENDENIX.Mobile.Droid.UIEnums;
using static ZENDENIX.Mobile.Droid.Adapters.MapMarkerManagerBase;
using static ZENDENIX.Mobile.Shared.AuthContext;
using static ZENDENIX.Mobile.Shared.CommonEnums;
using static ZENDENIX.Mobile.Shared.CommonConstants;

namespace ZENDENIX.Mobile.Droid.Adapters
{
    public class PropertyMapActionsManager : MapActionsManagerBase
    {
        public PropertyMapActionsManager(MapAdapter adapter) : base(adapter)
        {
        }

        /// <summary>
        /// Call this once per layout, since every handler is added with +=. The menu is reopened
        /// last, after all its buttons are wired.
        /// </summary>
        public void AttachEvents(System.Action<PropertySearchResponseView> refresh)
        {
            AttachOpenCloseEvents();
            AttachCompassEvents();
            AttachSchoolsEvents();
            AttachParcelsEvents();
            AttachDrawEvents();
            AttachMapViewEvents();
            AttachTrafficEvents();
            AttachTravelTimeEvents();
            AttachDistanceEvents();
            AttachReloadEvents(refresh);

            if ((bundle.Plugin as PropertyMapPlugin).Data.ShowingMapActions)
            {
                ShowMenu();
            }
        }

        #region Reload

        /// <summary>
        /// Reload closes the menu, hides the redo-search button and runs the original property
        /// search again, passing the caller's refresh callback.
        /// </summary>
        private void AttachReloadEvents(System.Action<PropertySearchResponseView> refresh)
        {
            layoutView.FindViewById<TextView>(R.id.btn_refresh).Click += (sender, e) =>
            {
                analytics.Event(new AnalyticsEvent {
                    Action = "Map Actions Reloaded",
                    Attributes = new Dictionary<string, string>() {
                        { "Type", "Property"}
                    }
                });

                HideMenu(false);

                // Hide redo search
                bundle.ChangeStateManager.ToggleRedoSearchButtonVisibility(false);

                (bundle.Plugin as PropertyMapPlugin).QueryOriginalSearch(refresh);
            };
        }

        #endregion

        /// <summary>
        /// The plugin's TrafficCountsEnabled flag is set before the mode switch; this class only
        /// ever sets it to true.
        /// </summary>
        private void AttachTrafficEvents()
        {
            layoutView.FindViewById<TextView>(R.id.btn_traffic_counts).Click += (sender, e) =>
            {
                (bundle.Plugin as PropertyMapPlugin).Data.TrafficCountsEnabled = true;
                ToggleTrafficCountsEnabled(true);
            };
        }

        /// <summary>
        /// Plots the search-area polygon again, since EnableDraw removed it, before the base code
        /// clears the drawing and restores the overlays.
        /// </summary>
        public override void DisableDraw()
        {
            (bundle.Plugin.MarkerManager as PropertyMapMarkerManager).PlotSearchAreaMapPolygon();
            base.DisableDraw();
        }

        #region Schools

        /// <summary>
        /// The schools button closes the menu without animation and opens the schools panel. That
        /// panel offers a nearby search, a full search or cancel.
        /// </summary>
        private void AttachSchoolsEvents()
        {
            layoutView.FindViewById<TextView>(R.id.btn_schools).Click += (sender, e) =>
            {
                HideMenu(false, false);
                ShowSchoolOptions();
            };

            layoutView.FindViewById<Button>(R.id.btn_schools_search_nearby).Click += (sender, e) =>
            {
                // The nearby search uses a fixed 5-mile radius around adapter.Center and includes
                // elementary, middle and high schools.
                var radiusInMiles = 5;
                analytics.Event(new AnalyticsEvent {
                    Action = "Map Actions Schools Searched",
                    Attributes = new Dictionary<string, string>() {
                        { "Search Type", "Nearby"}
                    }
                });

                HideSchoolsOptions();
                var centerLocation = bundle.Map.Projection.VisibleRegion.LatLngBounds.Center.ToGeoPointModel();
                SchoolSearchHelper.SearchNearby(new SchoolSearchArgs {
                    LayoutView = layoutView,
                    RadiusInMiles = radiusInMiles,
                    Location = adapter.Center,
                    IncludeElementarySchools = true,
                    IncludeMiddleSchools = true,
                    IncludeHighSchools = true
                });
            };

            layoutView.FindViewById<Button>(R.id.btn_schools_search_full).Click += (sender, e) =>
            {
                analytics.Event(new AnalyticsEvent {
                    Action = "Map Actions Schools Searched",
                    Attributes = new Dictionary<string, string>() {
                        { "Search Type", "Full"}
                    }
                });

                // The full search closes the panel, which restores the overlays, before moving to
                // the advanced school search fragment.
                HideSchoolsOptions();
                NavigationHelper.Redirect<SearchAdvancedSchoolFragment>();
            };

            layoutView.FindViewById<Button>(R.id.btn_schools_cancel).Click += (sender, e) => HideSchoolsOptions();
        }

        /// <summary>
        /// The panel gets its background from the current theme each time it opens.
        /// </summary>
        private void ShowSchoolOptions()
        {
            layoutView.FindViewById<ViewGroup>(R.id.map_school_options).SetBackgroundResource(Theme.MapActionsBackgroundColorId);
            layoutView.FindViewById<ViewGroup>(R.id.map_school_options).Visibility = ViewStates.Visible;

            HideOverlays();

            messageHub.PublishAsync(new MapActionBarChangedMessage(this, PropertyMapActionBar.Schools));
        }

        /// <summary>
        /// Besides hiding the panel, it restores the overlays, the open button and the default
        /// compass, and publishes the Default bar.
        /// </summary>
        public void HideSchoolsOptions()
        {
            layoutView.FindViewById<ViewGroup>(R.id.map_school_options).Visibility = ViewStates.Gone;
            ShowOverlays();
            messageHub.PublishAsync(new MapActionBarChangedMessage(this, PropertyMapActionBar.Default));
        }

        #endregion

        /// <summary>
        /// Reads the criteria id from the plugin's filter and sorting data and passes
        /// isPropertySearch true, so the shared builder also includes the property search criteria.
        /// </summary>
        protected override void ShowDistanceOptions()
        {
            long searchCriteriaId = (bundle.Plugin as PropertyMapPlugin).Data.FilterSortingBundle.SearchCriteriaId;
            ShowDistanceOptions(true, searchCriteriaId);
        }

        protected override void ShowTravelTimeOptions()
        {
            long searchCriteriaId = (bundle.Plugin as PropertyMapPlugin).Data.FilterSortingBundle.SearchCriteriaId;
            ShowTravelTimeOptions(true, searchCriteriaId);
        }

        /// <summary>
        /// Records the open state in the plugin data before the menu animates in.
        /// </summary>
        public override void ShowMenu()
        {
            (bundle.Plugin as PropertyMapPlugin).Data.ShowingMapActions = true;
            base.ShowMenu();
        }

        /// <summary>
        /// Every hide records the menu as closed, including hides that happen when entering traffic
        /// or drawing mode.
        /// </summary>
        public override void HideMenu(bool hideOpenButton, bool animate = true)
        {
            (bundle.Plugin as PropertyMapPlugin).Data.ShowingMapActions = false;
            base.HideMenu(hideOpenButton, animate);
        }
    }
}
