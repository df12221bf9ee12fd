/*
 * Wires the shared map action menu for school searches. AttachEvents hooks each action group,
 * including a reload that reruns the original school query and a traffic option that enables
 * traffic counts. It reopens the menu if the plugin data says it was showing. The show and hide
 * overrides record that state on the plugin data. The draw, distance and travel-time overrides add
 * school plotting and the search criteria id.
 */
using System;
using Android.Views;
using Android.Widget;
using System.Collections.Generic;
using ZENDENIX.Mobile.Shared.Sdk;
using ZENDENIX.Mobile.Shared;

namespace ZENDENIX.Mobile.Droid.Adapters
{
    public class SchoolMapActionsManager : MapActionsManagerBase
    {
        public SchoolMapActionsManager(MapAdapter adapter) : base(adapter) { }

        /// <summary>
        /// Requires bundle.Plugin to be a SchoolMapPlugin; with any other plugin the as-cast yields
        /// null and the Data access throws.
        /// </summary>
        public void AttachEvents(Action<PagingSchoolSearchResponse> refresh)
        {
            AttachOpenCloseEvents();
            AttachCompassEvents();
            AttachParcelsEvents();
            AttachDrawEvents();
            AttachMapViewEvents();
            AttachTrafficEvents();
            AttachTravelTimeEvents();
            AttachDistanceEvents();
            AttachReloadEvents(refresh);

            if ((bundle.Plugin as SchoolMapPlugin).Data.ShowingMapActions)
            {
                ShowMenu();
            }
        }

        void AttachReloadEvents(Action<PagingSchoolSearchResponse> refresh)
        {
            (layoutView.FindViewById<TextView>(Resource.Id.option1) as View).Click += (sender, e) =>
            {
                analytics.Event(
                    new AnalyticsEvent() 
                    {
                        Action = "Map Actions Reloaded",
                        Attributes = new Dictionary<string, string>() { { "Type", "School" } }
                    },
                    upload: true);

                // The menu closes but keeps its open button, and the redo-search button is hidden
                // before the original search is requested with the refresh callback.
                HideMenu(false, true);
                bundle.ChangeStateManager.ToggleRedoSearchButtonVisibility(false);
                ((bundle.Plugin as SchoolMapPlugin)).QueryOriginalSearch(refresh);
            };
        }

        void AttachTrafficEvents()
        {
            (layoutView.FindViewById<TextView>(Resource.Id.option4) as View).Click += (sender, e) =>
            {
                (bundle.Plugin as SchoolMapPlugin).Data.TrafficCountsEnabled = true;
                ToggleTrafficCountsEnabled(true, true);
            };
        }

        /// <summary>
        /// The school search-area polygon is replotted before the base class turns drawing off.
        /// </summary>
        public override void DisableDraw()
        {
            (bundle.Plugin.MarkerManager as SchoolMapMarkerManager).PlotSearchAreaMapPolygon();
            base.DisableDraw();
        }

        protected override void ShowDistanceOptions()
        {
            var searchCriteriaId = (bundle.Plugin as SchoolMapPlugin).Data.FilterSortingBundle.SearchCriteriaId;
            base.ShowDistanceOptions(false, searchCriteriaId);
        }

        protected override void ShowTravelTimeOptions()
        {
            var searchCriteriaId = (bundle.Plugin as SchoolMapPlugin).Data.FilterSortingBundle.SearchCriteriaId;
            base.ShowTravelTimeOptions(false, searchCriteriaId);
        }

        public override void ShowMenu()
        {
            (bundle.Plugin as SchoolMapPlugin).Data.ShowingMapActions = true;
            base.ShowMenu();
        }

        public override void HideMenu(bool hideOpenButton, bool animate = true)
        {
            (bundle.Plugin as SchoolMapPlugin).Data.ShowingMapActions = false;
            base.HideMenu(hideOpenButton, animate);
        }
    }
}
