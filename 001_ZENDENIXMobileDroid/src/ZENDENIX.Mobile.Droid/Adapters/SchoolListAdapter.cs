/*
 * Binds a paged list of schools and tracks one selected row for tablet layouts. Update swaps in a
 * new paging response. Refresh then reloads the results, using an empty list when the response or
 * its results are null. It also pushes the criteria text and a district summary to the overlay
 * before the base class redraws. Selection is a row index, with -1 meaning none. On tablets it
 * changes the row background, and SelectedSchool reads it back as a school.
 */
using Android.Text;
using Android.Views;
using Android.Widget;
using ZENDENIX.Mobile.Droid.Activities;
using ZENDENIX.Mobile.Droid.Adapters;
using ZENDENIX.Mobile.Shared;
using ZENDENIX.Mobile.Shared.Sdk;
using Color = Android.Graphics.Color;

namespace ZENDENIX.Mobile.Droid.Adapters
{
    public class SchoolListAdapter : BaseListPagingAdapter<SchoolViewModel>
    {
        /// <summary>
        /// -1 means no row is selected.
        /// </summary>
        private int selectedIndex = -1;
        public SchoolListAdapter(Android.Views.View layoutView, int rowResourceId, PagingSchoolSearchResponse pagingResponse = null)
            : base(layoutView, rowResourceId, pagingResponse, pagingResponse != null && pagingResponse.Results != null ? pagingResponse.Results : new System.Collections.Generic.List<SchoolViewModel>(), true)
        {
            this.pagingHeaderResourceId = Resource.Layout.list_header_loadmore;
            this.noResultsMessage = "Sorry, there are no\nschools to view";
            this.noResultsTip = new Android.Text.SpannableStringBuilder();
            this.noResultsTip.Append("(Try a different search or\nadjust your filters)");
        }

        protected override void UpdateView(Android.Views.View view, SchoolViewModel school, int position, ViewGroup parent)
        {
            if (school == null)
            {
                return;
            }
            
            SchoolHelper.PopulateRow(view, school, true, ScreenHelper.IsTablet);
            
            if (ScreenHelper.IsTablet)
            {
                // Only tablets show a highlight: the selected row gets the navy colour and the
                // other rows a border drawable.
                view.SetBackgroundResource(position != this.selectedIndex ? Resource.Drawable.border : Resource.Color.zendenix_navy);
            }
            // Each bind rewrites the position tag, since a recycled view may now show a different
            // row.
            view.SetTag(Resource.Id.item_index, position);
        }

        public void Update(PagingSchoolSearchResponse pagingResponse)
        {
            this.pagingResponse = pagingResponse;
            this.Refresh();
        }

        protected override void Refresh()
        {
            var pagingResponse = this.pagingResponse as PagingSchoolSearchResponse;
            this.results = (pagingResponse != null && pagingResponse.Results != null) ? pagingResponse.Results : new System.Collections.Generic.List<SchoolViewModel>();
            this.ShowOverlayResults(pagingResponse != null ? pagingResponse.SearchCriteriaAsString : "", GetSchoolDistrict(pagingResponse));
            base.Refresh();
        }

        /// <summary>
        /// Summarises the districts in the results. For schools in districts A, A, B it returns the
        /// Multiple label as soon as B differs. For A, A it returns the label naming A. With no
        /// response or no schools it returns None.
        /// </summary>
        private string GetSchoolDistrict(PagingSchoolSearchResponse pagingResponse)
        {
            var schoolDistrict = string.Empty;

            if (pagingResponse != null)
            {
                foreach (var school in pagingResponse.Results)
                {
                    if (school.SchoolDistrictName != schoolDistrict)
                    {
                        if (schoolDistrict == null || schoolDistrict.Length == 0)
                        {
                            schoolDistrict = school.SchoolDistrictName;
                        }
                        else
                        {
                            return "School District: Multiple";
                        }
                    }
                }
            }
            return string.IsNullOrEmpty(schoolDistrict) ? ("School District: None") : ("School District: " + schoolDistrict);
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

        public int SelectedIndex
        {
            get
            {
                return this.selectedIndex;
            }
        }

        public SchoolViewModel SelectedSchool
        {
            get
            {
                // Looks the index up in the current results; -1 gives null.
                return this.selectedIndex > -1 && this.results != null ? this.results[this.selectedIndex] : null;
            }
        }
    }
}
