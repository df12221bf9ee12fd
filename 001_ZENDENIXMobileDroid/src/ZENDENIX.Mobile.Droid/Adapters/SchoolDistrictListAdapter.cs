/*
 * Binds school district rows in a list and caches each row's child views in a holder tagged onto
 * the row view, so recycled rows skip the lookups. Each row's search button calls the
 * constructor's action with the district currently bound to that row.
 */
using Android.Views;
using Android.Widget;
using ZENDENIX.Mobile.Shared.Sdk;
using System;
using System.Collections.Generic;

namespace ZENDENIX.Mobile.Droid.Adapters
{
    public class SchoolDistrictListAdapter : BaseListAdapter<SchoolDistrictViewModel>
    {
        private Action<SchoolDistrictViewModel> searchAction;

        public SchoolDistrictListAdapter(int rowResourceId, List<SchoolDistrictViewModel> results, Action<SchoolDistrictViewModel> searchAction) : base(rowResourceId, results)
        {
            this.searchAction = searchAction;
            noResultsMessage = "No school districts found";
        }

        protected override void UpdateView(View view, SchoolDistrictViewModel schoolDistrict, int position, ViewGroup parent)
        {
            var viewHolder = view.GetTag(Resource.Id.tag_school_district_row_viewholder).UnWrap<SchoolDistrictRowViewHolder>();
            // Null only the first time a row view is bound; recycled views already carry a holder
            // and a click handler.
            if (viewHolder == null)
            {
                viewHolder = new SchoolDistrictRowViewHolder
                {
                    Divider = view.FindViewById<CachedImageView>(Resource.Id.school_district_row_divider),
                    Name = view.FindViewById<TextView>(Resource.Id.school_district_name),
                    Search = view.FindViewById<DrawableButton>(Resource.Id.school_district_search)
                };
                view.SetTag(Resource.Id.tag_school_district_row_viewholder, viewHolder.Wrap());
                // Attached once per row view, so the handler reads the district from a tag instead
                // of capturing the model, which would go stale when the view is recycled.
                viewHolder.Search.Click += (sender, e) =>
                {
                    var selectedDistrict = viewHolder.Search.GetTag(Resource.Id.tag_school_district_model).UnWrap<SchoolDistrictViewModel>();
                    this.searchAction(selectedDistrict);
                };
            }
            viewHolder.Search.SetTag(Resource.Id.tag_school_district_model, schoolDistrict.Wrap()); // always update
            // The first row hides its divider, so dividers appear only between rows.
            viewHolder.Divider.Visibility = position != 0 ? ViewStates.Visible : ViewStates.Gone;
            viewHolder.Name.Text = schoolDistrict.DistrictName;
        }
    }
}
