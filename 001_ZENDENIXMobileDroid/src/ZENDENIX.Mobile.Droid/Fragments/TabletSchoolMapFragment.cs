/*
 * Tablet version of the school map, without an options menu. It refreshes from school search
 * responses meant for its container or for the matching results composite, and highlights the
 * selected school kept in the shared data. Marker taps from the map plugin's event manager are
 * re-raised as this fragment's own events, and the Handled value set by subscribers is written
 * back to the plugin's event. Sort changes publish a new search request, and pausing or resuming
 * leaves location updates alone.
 */
using System;
using Android.OS;
using ZENDENIX.Mobile.Droid.Adapters;
using ZENDENIX.Mobile.Shared;
using ZENDENIX.Mobile.Shared.Sdk;

namespace ZENDENIX.Mobile.Droid.Fragments
{
    public class TabletSchoolMapFragment : SchoolMapFragment
    {
        public event EventHandler<SchoolSelectedEventArgs> SchoolSelected;
        public event EventHandler<TrafficCountSelectedEventArgs> TrafficCountSelected;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            this.SetHasOptionsMenu(false);
        }

        public override void SubscribeToMessages()
        {
            base.SubscribeToMessages();

            this.Subscriptions.Add<SchoolSearchResponseMessage>(m =>
            {
                var pagedResults = m.SearchContext.PagedResults && NavigationHelper.CurrentFragment is TabletSchoolResultsCompositeFragment &&
                                   ((TabletSchoolResultsCompositeFragment)NavigationHelper.CurrentFragment).InstanceId == this.ContainerId;

                // Same filter as the list: the fragment's own correlation id, or paged results
                // while the matching school results composite is current.
                if (m.CorrelationId == this.ContainerId || pagedResults)
                {
                    // Unlike the list, reselection here only highlights and does not scroll.
                    this.Refresh(m.SchoolSearchResponse, m.SearchContext, () =>
                    {
                        this.UpdateSelection(m.SearchContext.School);
                    });
                }
            });
        }

        protected override void SetupEvents()
        {
            base.SetupEvents();
            
            // The plugin's event manager is cast to SchoolMapEventManager to reach its school and
            // traffic count events.
            var mapEventManger = this.plugin.EventManager as SchoolMapEventManager;

            // Each handler writes the result of this fragment's routing back into e.Handled.
            mapEventManger.SchoolSelected += (sender, e) => e.Handled = this.OnSchoolSelected(this, e);
            mapEventManger.TrafficCountSelected += (sender, e) => e.Handled = this.OnTrafficCountSelected(this, e);
        }

        protected override void Initialized()
        {
            base.Initialized();

            if (this.data.SelectedSchool != null)
            {
                this.UpdateSelection(this.data.SelectedSchool);
            }
        }

        /// <summary>
        /// The school is stored first; the highlight is drawn only when the plugin exists, and
        /// Initialized reapplies the stored school.
        /// </summary>
        public void UpdateSelection(SchoolViewModel school)
        {
            this.data.SelectedSchool = school;

            if (school == null)
            {
                this.ClearSelection();
                return;
            }

            if (this.plugin != null)
            {
                // The school is wrapped in a SearchResultView to set the highlight, then the
                // marker manager plots it.
                var searchResultView = new SearchResultView(school);
                
                this.plugin.SetHighlight(searchResultView);
                this.plugin.MarkerManager.PlotHighlight();
            }
        }

        public void ClearSelection()
        {
            this.data.SelectedSchool = null;
            this.plugin.RemoveHighlight();
        }

        /// <summary>
        /// Returns the Handled value the subscribers set, or false when none is attached.
        /// </summary>
        protected bool OnSchoolSelected(object sender, SchoolSelectedEventArgs e)
        {
            var handler = this.SchoolSelected;
            
            if (handler != null)
            {
                handler(sender, e);
                return e.Handled;
            }

            return false;
        }

        protected bool OnTrafficCountSelected(object sender, TrafficCountSelectedEventArgs e)
        {
            var handler = this.TrafficCountSelected;

            if (handler != null)
            {
                handler(sender, e);

                // A subscriber can set DisableTrafficCounts to have traffic counts switched off
                // after it runs; this only happens when a subscriber is attached.
                if (e.DisableTrafficCounts)
                {
                    this.ToggleTrafficCounts(false);
                }
                
                return e.Handled;
            }

            return false;
        }

        public void DeselectTrafficCountOrDetailsView(bool disableEventBubble = false)
        {
            // Passes the map view and disableEventBubble straight to the plugin's event manager.
            this.plugin.EventManager.DeselectTrafficCountOrDetailsView(this.layoutView, disableEventBubble);
        }

        public void UpdateOverlayVisibility(bool visible)
        {
            // Skipped when the plugin does not exist yet.
            if (this.plugin != null)
            {
                this.plugin.EventManager.UpdateOverlayVisibility(this.layoutView, visible);
            }
        }

        protected override void OnSortChanged(SortColumnViewModel sortOption)
        {
            // Same request the list sends: existing criteria id, new sort, correlated with this
            // container, without the search area polygon.
            var updatedCriteria = SchoolSearchCriteriaUtilities.ForUpdatedSort(sortOption.ToSortingModel(), this.data.FilterSortingBundle.SearchCriteriaId);

            var request = new SchoolSearchRequestMessage(this, this.ContainerId, updatedCriteria)
            {
                SearchContext =
                {
                    ShowSearchAreaPolygon = false
                }
            };

            this.MessageHub.PublishAsync(request);
        }

        /// <summary>
        /// Left empty, so the base tag setup does not run.
        /// </summary>
        protected override void SetFragmentTag()
        {
        }

        /// <summary>
        /// This and the resume override are left empty, so pausing and resuming this fragment does
        /// not change location updates.
        /// </summary>
        protected override void OnPauseSetLocationUpdates()
        {
        }

        protected override void OnResumeSetLocationUpdates()
        {
        }
    }
}
