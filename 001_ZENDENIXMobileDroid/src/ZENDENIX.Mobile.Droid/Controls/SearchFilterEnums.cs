/*
 * Groups the view-type keys that a search filter list uses for child rows and group headers.
 */
namespace ZENDENIX.Mobile.Droid
{
    public static class SearchFilterEnums
    {
        public enum ChildViewType
        {
            PropertyStatusAndType = 0,
            BasicPropertyFilters,
        }

        public enum GroupViewType
        {
            SimpleExpandableListItem1,
        }
    }
}
