/*
 * Adapter for recent searches that fills rows through RecentHelper and adds an icon telling
 * whether the search came from the mobile API or a desktop.
 */
using System.Collections.Generic;
using Android.Text;
using Android.Text.Style;
using Android.Views;
using ZENDENIX.Mobile.Shared.Sdk;

namespace ZENDENIX.Mobile.Droid.Adapters
{
    public class RecentSearchListAdapter : BaseListAdapter<RecentSearchViewModel>
    {
        public RecentSearchListAdapter(int rowResourceId, List<RecentSearchViewModel> results) : base(rowResourceId, results)
        {
            noResultsMessage = "You haven't\nperformed any\nsearches recently";
            noResultsTip = new SpannableStringBuilder();
            noResultsTip.Append("(Try the  ");
            noResultsTip.SetSpan(new ImageSpan(ApplicationContext.Activity, Resource.Drawable.ic_search, SpanAlign.Baseline), noResultsTip.Length() - 1, noResultsTip.Length(), SpanTypes.ExclusiveExclusive);
            noResultsTip.Append("  icon at the\ntop of the home screen)");
        }

        protected override void UpdateView(View view, RecentSearchViewModel search, int position, ViewGroup parent)
        {
            var holder = RecentHelper.PopulateRow(view, search);

            // Any device mode other than MobileApi shows the desktop icon.
            holder.SourceIcon.SetImageResource(search.DeviceMode == DeviceMode.MobileApi ? Resource.Drawable.ic_mobile : Resource.Drawable.ic_desktop_sm);
            holder.SourceIcon.Visibility = ViewStates.Visible;
            holder.Border.Visibility = position == 0 ? ViewStates.Invisible : ViewStates.Visible;
            // The row is tagged with the search criteria id, or the property id when there is
            // none. The tag is set to null when neither has a value, so a recycled row never keeps
            // a previous row's id.
            var tagId = search.SearchCriteriaId ?? search.PropertyId;
            view.SetTag(Resource.Id.main_edit_item, tagId.HasValue ? (Java.Lang.Object)tagId.Value : null);
        }
    }
}
