/*
 * Tablet version of the school list, without an options menu. It refreshes from school search
 * responses meant for its container and keeps the selected school in the shared data, so the
 * selection can be reapplied after a refresh or initialization. Row taps and the map settings
 * button are passed out through events, and a sort change publishes a new search request tied to
 * this container.
 */
using System;
using Android.OS;
using ZENDENIX.Mobile.Shared;
using ZENDENIX.Mobile.Shared.Sdk;
using ZENDENIX.Mobile.Droid.Adapters;

namespace ZENDENIX.Mobile.Droid.Fragments
{
    public class TabletSchoolListFragment : SchoolListFragment
    {
        public event EventHandler ShowMapSettings;
        public event EventHandler<SchoolSelectedEventArgs> SchoolSelected;
        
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
                // Paged responses are also accepted when the current fragment is the school
                // results composite whose instance id matches this container, even if the
                // correlation id differs.
                var pagedResults = m.SearchContext.PagedResults && NavigationHelper.CurrentFragment is TabletSchoolResultsCompositeFragment &&
                                   ((TabletSchoolResultsCompositeFragment)NavigationHelper.CurrentFragment).InstanceId == this.ContainerId;

                if (m.CorrelationId == this.ContainerId || pagedResults)
                {
                    // Selection is reapplied only after the refresh finishes, so the index is
                    // looked up in the new results.
                    this.Refresh(m.SchoolSearchResponse, m.SearchContext, () =>
                    {
                        this.UpdateSelection(m.SearchContext.School, m.SearchContext.ScrollToSchool);
                    });
                }
            });
        }

        protected override void Initialized()
        {
            if (this.data.SelectedSchool != null)
            {
                this.UpdateSelection(this.data.SelectedSchool);
            }
        }

        /// <summary>
        /// The school is stored before any checks, so with no adapter yet, Initialized applies it
        /// later. A school missing from the current results leaves the adapter's selection as it
        /// is.
        /// </summary>
        public void UpdateSelection(SchoolViewModel school, bool scrollToSchool = true)
        {
            this.data.SelectedSchool = school;

            if (school == null)
            {
                this.ClearSelection();
                return;
            }

            if (this.Adapter != null)
            {
                var selectedIndex = this.data.SearchResponse.Results.FindIndex(s => s.SchoolId == school.SchoolId);

                if (selectedIndex >= 0)
                {
                    this.Adapter.UpdateSelection(selectedIndex);

                    if (scrollToSchool)
                    {
                        // Waits 250 ms before scrolling, then puts the selected row at the top of
                        // the list.
                        this.ListView.PostDelayed(() =>
                        {
                            this.ListView.SetSelectionFromTop(selectedIndex, 0);
                        }, 250);
                    }
                }
            }
        }

        public void ClearSelection()
        {
            this.data.SelectedSchool = null;
            this.Adapter.ClearSelection();
        }

        /// <summary>
        /// Rows report their source as Row; with no subscriber, the tap goes nowhere.
        /// </summary>
        protected override void OnSchoolSelected(SchoolViewModel school)
        {
            var handler = this.SchoolSelected;

            if (handler != null)
            {
                var evtArgs = new SchoolSelectedEventArgs(school, ItemSelectedEventArgs<SchoolViewModel>.ItemSelectedSourceContext.Row);
                handler(this, evtArgs);
            }
        }

        protected override void SetupBottomButtonEvents()
        {
            base.SetupBottomButtonEvents();

            // Turns the map settings button on at full opacity; each click raises ShowMapSettings
            // with the button as sender.
            var mapSettingsButton = this.layoutView.FindViewById<CachedImageView>(Resource.Id.school_list_map_settings);
            mapSettingsButton.Clickable = true;
            mapSettingsButton.Alpha = 1.0f;
            mapSettingsButton.Click += (sender, e) => this.ShowMapSettings?.Invoke(mapSettingsButton, new EventArgs());
        }

        protected override void OnSortChanged(SortColumnViewModel sortOption)
        {
            // Keeps the existing criteria id and changes only the sort. The request is correlated
            // with this container so its response passes the filter in SubscribeToMessages, and it
            // hides the search area polygon.
            var updatedCriteria = SchoolSearchCriteriaUtilities.ForUpdatedSort(sortOption.ToSortingModel(), this.data.FilterSortingBundle.SearchCriteriaId);

            var request = new SchoolSearchRequestMessage(this, this.ContainerId, updatedCriteria)
            {
                SearchContext =
                {
                    ShowSearchAreaPolygon = false
                }
            };

            // Published without awaiting; the list updates when the response message arrives.
            this.MessageHub.PublishAsync(request);
        }

        /// <summary>
        /// Left empty, so the base tag setup does not run for this fragment.
        /// </summary>
        protected override void SetFragmentTag()
        {
        }
    }
}
