/*
 * Backs a paged list of properties from a map group result, showing each row through the shared
 * property row helper. Tapping a row opens that property's details page. Adding comps is allowed
 * while the report holds fewer than 100 properties.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Views;
using ZENDENIX.Mobile.Droid.Fragments;
using ZENDENIX.Mobile.Shared;
using Android.Views.InputMethods;
using Android.Widget;

namespace ZENDENIX.Mobile.Droid.Adapters {
    public class GroupPropertyListAdapter : BaseListPagingAdapter<PropertySearchResultView> {
        private PropertyResultsFragmentBundle data;

        public GroupPropertyListAdapter(View layoutView, int rowResourceId, PropertyResultsFragmentBundle data,
            MapGroupPropertyResultsView pagingResponse)
            : base(layoutView, rowResourceId, pagingResponse,
                pagingResponse != null && pagingResponse.PagedProperties != null
                    ? pagingResponse.PagedProperties
                    : new List<PropertySearchResultView>()) {
            this.data = data;
            this.noResultsMessage = "No properties found";
        }

        protected override void UpdateView(View view, PropertySearchResultView property, int position, ViewGroup parent) {
            if (property == null) return;

            var border = PropertyRowHelper.PopulateRow(new PropertyRowArgs() {
                View = view,
                Property = property,
                ShowApn = true,
                ShowCompsButton = true,
                PropertySelected = p => {
                    var x = NavigationContext.Default();
                    x.Data.PutObject("zendenix:fragment_data", new PropertyDetailsFragmentBundle() {Property = p});
                    NavigationHelper.Redirect<PropertyDetailsFragment>(x);
                },
                AddCompsSource = CompositeFragmentType.Map,
                AddCompIsValid = () => data.ReportConfig.State.Properties.Count < 100,
                Source = "Property Map"
            }).Border;

            // Only the first row (position 0) hides its border.
            border.Visibility = position == 0 ? ViewStates.Gone : ViewStates.Visible;
        }

    }
}
