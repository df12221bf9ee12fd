using Android.Views;
using Android.Widget;

namespace ZENDENIX.Mobile.Droid
{
    public static class StickyHeaderExtensions
    {
        /// <summary>
        /// Keeps a copy of the header of the group at the top of the list in the given container while the list scrolls,
        /// so the user always sees which group the rows belong to. The container is hidden while the list's own header rows show.
        /// </summary>
        public static void MakeHeadersSticky(this ExpandableListView listView, ViewGroup stickyHeader)
        {
            if (stickyHeader == null)
            {
                return;
            }

            // Caches which group's view the container holds, so the header view is rebuilt only
            // when the top group changes, not on every scroll event.
            var shownGroup = -1;
            stickyHeader.Visibility = ViewStates.Gone;

            listView.Scroll += (sender, e) =>
            {
                var adapter = listView.ExpandableListAdapter;
                var group = -1;

                // Positions below HeaderViewsCount are the list's own header rows and belong to no
                // group, so group stays -1 and the container is hidden.
                if (adapter != null && e.FirstVisibleItem >= listView.HeaderViewsCount)
                {
                    var packedPosition = listView.GetExpandableListPosition(e.FirstVisibleItem);
                    if (packedPosition != ExpandableListView.PackedPositionValueNull)
                    {
                        group = ExpandableListView.GetPackedPositionGroup(packedPosition);
                    }
                }

                if (group < 0)
                {
                    stickyHeader.Visibility = ViewStates.Gone;
                    shownGroup = -1;
                    return;
                }

                if (group != shownGroup)
                {
                    stickyHeader.RemoveAllViews();
                    // The header view is built fresh with no view to reuse, and it reflects the
                    // group's expanded state at the moment it became the top group.
                    stickyHeader.AddView(adapter.GetGroupView(group, listView.IsGroupExpanded(group), null, stickyHeader));
                    shownGroup = group;
                }

                stickyHeader.Visibility = ViewStates.Visible;
            };
        }
    }
}
