/*
 * List adapter for school rows that fills each row through SchoolHelper, passing the bundle's
 * property and whether school details are shown; an empty list shows "No schools".
 */
using Android.Views;
using ZENDENIX.Mobile.Droid.Fragments;
using ZENDENIX.Mobile.Shared;
using ZENDENIX.Mobile.Shared.Sdk;

namespace ZENDENIX.Mobile.Droid.Adapters
{
    public class PropertySchoolListAdapter : BaseListAdapter<SchoolViewModel>
    {
        private PropertyDetailsAdapterBundle bundle;

        public PropertySchoolListAdapter(
            int rowResourceId,
            System.Collections.Generic.List<SchoolViewModel> results,
            PropertyDetailsAdapterBundle bundle) : base(rowResourceId, results)
        {
            noResultsMessage = "No schools";

            this.bundle = bundle;
        }

        protected override void UpdateView(View view, SchoolViewModel result, int position, ViewGroup parent)
        {
            var data = bundle.Data;
            SchoolHelper.PopulateRow(view, result, true, !data.ShowSchoolDetails, data.Property);
        }
    }
}
