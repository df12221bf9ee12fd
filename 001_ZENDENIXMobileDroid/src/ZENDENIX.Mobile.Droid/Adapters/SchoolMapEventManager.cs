/*
 * Adds school markers to the base map event handling. A marker click is matched first against
 * traffic-count markers, then against school markers, but the school check runs only when traffic
 * counts are off. A school hit raises SchoolSelected; only if no subscriber handles it does the
 * manager highlight the school and fill the summary view. Map clicks also raise SchoolSelected
 * with a null school, on top of the base blur handling. The plugin's shared Data holds the
 * traffic-count flag and the selected traffic point, which selection and deselection read and
 * write.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Android.Gms.Maps;
using Android.Widget;
using Newtonsoft.Json;
using ZENDENIX.Mobile.Droid.Activities;
using ZENDENIX.Mobile.Droid.Fragments;
using ZENDENIX.Mobile.Shared.Sdk;
using Task = System.Threading.Tasks.Task;
using ZENDENIX.Mobile.Shared;
using Android.Views;

namespace ZENDENIX.Mobile.Droid.Adapters
{
    public class SchoolMapEventManager : MapEventManagerBase
    {
        public event EventHandler<SchoolSelectedEventArgs> SchoolSelected;
        private const int DefaultSecondsToShowHeaderAndFooter = 7;

        public SchoolMapEventManager(MapHeaderEventManagerBase header, MapFooterEventManagerBase footer) : base(header, footer)
        {
        }

        public override void AttachEvents(Android.Views.View layoutView, IMapPlugin plugin)
        {
            // The base attach stores the plugin before the marker handler reads its bundle, so
            // this order is required.
            base.AttachEvents(layoutView, plugin);
            AttachMarkerEvent(layoutView);
        }

        public void AttachMarkerEvent(Android.Views.View layoutView)
        {
            var bundle = plugin.AdapterBundle;
            bundle.Map.MarkerClick += (sender, e) =>
            {
                if (this.plugin == null)
                {
                    return;
                }
                var markerManager = (SchoolMapMarkerManager)this.plugin.MarkerManager;
                // Markers are found by their map marker id; a miss gives a default pair whose key
                // is null.
                var kvp = markerManager.TrafficCountMarkers.FirstOrDefault(m => m.Value.Id == e.Marker.Id);
                if (kvp.Key != null)
                {
                    var selectedTC = kvp.Key;
                    this.SelectTrafficCount(layoutView, selectedTC);
                }
                else
                {
                    //If traffic count markers are already displayed, the school markers have already been removed so, escape.
                    if (((SchoolMapPlugin)this.plugin).Data.TrafficCountsEnabled) return;

                    var kvp2 = markerManager.Markers.FirstOrDefault(m => m.Value.Id == e.Marker.Id);
                    if (kvp2.Key != null)
                    {
                        var selectedSchool = kvp2.Key;
                        // A handled event skips the built-in highlight and summary display.
                        if (!OnSchoolSelected(selectedSchool, ItemSelectedEventArgs<SchoolViewModel>.ItemSelectedSourceContext.MapMarker))
                        {
                            this.SelectSchool(layoutView, selectedSchool);
                        }
                    }
                }
            };
        }

        private void SelectSchool(Android.Views.View layoutView, SchoolViewModel school)
        {
            var infoView = layoutView.FindViewById(Resource.Id.map_school_summary);
            this.plugin.SetHighlight(new SearchResultView(school));
            this.plugin.MarkerManager.PlotHighlight();
            this.ShowSchoolDetails(infoView, school);
        }

        private void ShowSchoolDetails(Android.Views.View view, SchoolViewModel school)
        {
            SchoolHelper.PopulateRow(view, school);
            view.Visibility = ViewStates.Visible;
        }

        /// <summary>
        /// Stores the point on the plugin data so a later deselect knows a traffic count was
        /// selected; a null point leaves the previous value in place.
        /// </summary>
        public override void SelectTrafficCount(Android.Views.View layoutView, TrafficPointViewModel trafficPoint)
        {
            if (trafficPoint != null)
            {
                ((SchoolMapPlugin)this.plugin).Data.SelectedTrafficPoint = trafficPoint;
            }
            base.SelectTrafficCount(layoutView, trafficPoint);
        }

        /// <summary>
        /// Clears the stored point and passes whether one was set as showEmptyTrafficCountDetails,
        /// so deselecting after a selection asks for the empty details state.
        /// </summary>
        public override bool DeselectTrafficCountOrDetailsView(Android.Views.View layoutView, bool disableEventBubble)
        {
            var bundle = ((SchoolMapPlugin)this.plugin).Data;
            var selectedTrafficCount = bundle.SelectedTrafficPoint != null;
            bundle.SelectedTrafficPoint = null;
            return DeselectTrafficCount(layoutView, disableEventBubble, selectedTrafficCount);
        }

        /// <summary>
        /// Always returns true, so callers always see the deselect as handled. When the base did
        /// not report handled, the legend is shown or hidden to match whether traffic counts are
        /// enabled.
        /// </summary>
        public override bool DeselectTrafficCount(Android.Views.View layoutView, bool disableEventBubble, bool showEmptyTrafficCountDetails)
        {
            var baseDeselectResults = base.DeselectTrafficCount(layoutView, disableEventBubble, showEmptyTrafficCountDetails);
            //if the base deselect is handled, return since it handled updating details
            if (!baseDeselectResults)
            {
                var trafficCounts = ((SchoolMapPlugin)this.plugin).Data.TrafficCountsEnabled;
                this.plugin.AdapterBundle.TrafficCountDetailsManager.UpdateLegendVisibility(layoutView, trafficCounts);
            }
            return true;
        }

        protected override void AttachBlurEvents(Android.Views.View layoutView)
        {
            base.AttachBlurEvents(layoutView);
            // Registered after the base blur handler, so both run on a map click, base first.
            this.plugin.AdapterBundle.Map.MapClick += (sender, e) =>
            {
                this.OnSchoolSelected(null, ItemSelectedEventArgs<SchoolViewModel>.ItemSelectedSourceContext.MapMarker);
            };
        }

        /// <summary>
        /// Returns true only when a subscriber sets Handled; no args are created when nobody is
        /// subscribed.
        /// </summary>
        protected bool OnSchoolSelected(SchoolViewModel school, ItemSelectedEventArgs<SchoolViewModel>.ItemSelectedSourceContext context)
        {
            var handler = this.SchoolSelected;
            if (handler != null)
            {
                var args = new SchoolSelectedEventArgs(school, context);
                handler(this, args);
                if (args.Handled)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
