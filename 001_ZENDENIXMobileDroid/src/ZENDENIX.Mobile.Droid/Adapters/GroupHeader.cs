/*
 * Describes one group of an expandable list: a key of type T, a title and a child count that
 * defaults to one, with IsExpandedDefault starting true.
 */
namespace ZENDENIX.Mobile.Droid.Adapters
{
    public class GroupHeader<T>
    {
        public GroupHeader(T type, string title, int childCount = 1)
        {
            Type = type;
            Title = title;
            ChildCount = childCount;
            IsExpandedDefault = true;
        }

        public T Type { get; set; }
        public string Title { get; set; }
        public int ChildCount { get; set; }
        public bool IsExpandedDefault { get; set; }
    }
}
