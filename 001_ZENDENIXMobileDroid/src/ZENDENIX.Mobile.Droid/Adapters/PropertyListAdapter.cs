/*
 * Fills the property search results list, which starts empty with its content hidden until Update
 * supplies a response. Update stores that response and calls Refresh. Refresh runs on the UI
 * thread, copies the response's properties into the shared results list, picks an overlay title
 * and then hands off to the base refresh, with change notifications paused. UpdateView fills each
 * row through PropertyRowHelper and marks the selected row on tablets. UpdateSelection and
 * ClearSelection move selectedIndex and redraw, and Destroy releases the rows the list view
 * currently holds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Views;
using Android.Widget;
using ZENDENIX.Mobile.Droid.Fragments;
using ZENDENIX.Mobile.Shared;

namespace ZENDENIX.Mobile.Droid.Adapters
{
    /// <summary>
    /// The PropertyListAdapter is a specialized BaseListPagingAdapter
    /// that it used to populate the items in the Property Search
    /// results list.
    /// </summary>
    public class PropertyListAdapter : BaseListPagingAdapter<PropertySearchResultView>
    {
        private ListView listView;
        /// <summary>
        /// -1 means no row is selected. SelectedProperty returns null for it, and UpdateView
        /// highlights no row.
        /// </summary>
        private int selectedIndex = -1;
        private PropertyResultsFragmentBundle data;
        public Action<PropertySearchResultView> PropertySelected;

        /// <summary>
        /// The base gets the response's Properties when both exist, otherwise a new empty list, so
        /// it is never handed a null list.
        /// </summary>
        public PropertyListAdapter(View layoutView, ListView listView, int rowResourceId, PropertyResultsFragmentBundle data, PropertySearchResponseView pagingResponse = null) :
            base(layoutView, rowResourceId, pagingResponse, pagingResponse != null && pagingResponse.Properties != null ? pagingResponse.Properties : new List<PropertySearchResultView>(), true)
        {
            this.listView = listView;
            this.data = data;
            // CreateHeaderView tests the same two conditions, so the helper is initialized only on
            // a header built from this alternate layout.
            if(AuthContext.Profile.HasMlsOfficeBrokerOptInVotes && BrokerOptOutHelper.IsOverlayVisible)
            {
                pagingHeaderResourceId = Resource.Layout.list_header_with_mls_opt;
            }
            // Content stays hidden until Update sets showContent to true.
            showContent = false;
            noResultsMessage = "Sorry, there are no\nproperties to view";
            noResultsTip = new Android.Text.SpannableStringBuilder();
            noResultsTip.Append("(Try a different search or\nadjust your filters)");
        }

        public override View CreateHeaderView(string title = null, string subtitle = null)
        {
            base.CreateHeaderView(title, subtitle);
            if(AuthContext.Profile.HasMlsOfficeBrokerOptInVotes && BrokerOptOutHelper.IsOverlayVisible)
            {
                BrokerOptOutHelper.Initialize(headerView);
            }
            return headerView;
        }

        protected override void UpdateView(View view, PropertySearchResultView property, int position, ViewGroup parent)
        {
            if (property == null)
            {
                return;
            }

            var viewHolder = PropertyRowHelper.PopulateRow(new PropertyRowArgs
            {
                View = view,
                Property = property,
                PropertySelected = PropertySelected,
                AddCompsSource = CompositeFragmentType.List,
                AddCompIsValid = () => this.data.ReportConfig.State.Properties.Count < 100,
                Source = "Property List"
            });

            // The first row has no top border, and every later row shows one as a divider.
            viewHolder.Border.Visibility = position != 0 ? ViewStates.Visible : ViewStates.Gone;

            if (ScreenHelper.IsTablet)
            {
                viewHolder.Highlight.Visibility = position == selectedIndex ? ViewStates.Visible : ViewStates.Gone;
            }

            // Storing the position on the view lets code that handles the row read back its index
            // in the results.
            view.SetTag(Resource.Id.searchResultIndex, position);
        }

        public void Update(PropertySearchResponseView pagingResponse)
        {
            showContent = true;
            this.pagingResponse = pagingResponse;
            Refresh();
        }

        protected override void Refresh()
        {
            // The response is read before posting to the UI thread, so this refresh uses it even
            // if pagingResponse changes before the callback runs.
            var response = this.pagingResponse as PropertySearchResponseView;
            ApplicationContext.Activity.RunOnUi(() =>
            {
                // An invalid handle means the native adapter is gone, and touching it would fail,
                // so the refresh is skipped.
                if (!this.Handle.IsValid())
                {
                    return;
                }

                // Notifications stay off while results is cleared and refilled. They are turned
                // back on only if the handle is still valid after the base refresh.
                this.SetNotifyOnChange(false);

                if (this.results == null)
                {
                    this.results = new List<PropertySearchResultView>();
                }
                else
                {
                    this.results.Clear();
                }

                if (response != null && response.Properties != null && response.Properties.Any())
                {
                    this.results.AddRange(response.Properties);
                }

                bool hasResponseCriteria = !string.IsNullOrEmpty(response?.Criteria?.AsUnambiguousString);

                SearchFilterSortingBundle bundle = data.FilterSortingBundle;
                bool isBuyerTour = data.ReportConfig != null && data.ReportConfig.State.IsBuyerTour;
                // For a saved search or buyer tour named "Downtown" whose criteria string differs,
                // the title is "Downtown". Otherwise it is the bundle's criteria string when the
                // response has criteria. A null response has none, so the title becomes "Failed to
                // load results".
                string overlayTitle = (bundle.IsSaved || isBuyerTour) &&
                    !string.IsNullOrEmpty(bundle.UserDisplayName) && response != null && response.Criteria?.AsUnambiguousString != bundle.UserDisplayName
                    ? bundle.UserDisplayName :
                        hasResponseCriteria ? bundle.SearchCriteriaAsString : "Failed to load results";
                string overlaySubTitle = "";
                ShowOverlayResults(overlayTitle, overlaySubTitle);
                base.Refresh();

                if (this.Handle.IsValid())
                {
                    this.SetNotifyOnChange(true);
                }
            });
        }

        public void UpdateSelection(int selectedIndex)
        {
            this.selectedIndex = selectedIndex;
            this.NotifyDataSetChanged();
        }

        public void ClearSelection()
        {
            this.selectedIndex = -1;
            this.NotifyDataSetChanged();
        }

        public void Destroy()
        {
            int i = 0;
            // GetChildAt returns null past the last child, which ends the loop. Only rows the list
            // view currently holds are disposed.
            View child = listView.GetChildAt(i);
            while (child != null)
            {
                PropertyRowHelper.Dispose(child);
                child = listView.GetChildAt(++i);
            }
        }

        public int SelectedIndex
        {
            get { return selectedIndex; }
        }

        public PropertySearchResultView SelectedProperty
        {
            get
            {
                // It returns null when nothing is selected or results was never created.
                if (selectedIndex <= -1 || this.results == null)
                {
                    return null;
                }
                return this.results[selectedIndex];
            }
        }
    }
}
