/*
 * Ordered list of swipe menu items that stamps each item with a sequential Id, starting at 0, as
 * it is added.
 */
using System.Collections.Generic;

namespace ZENDENIX.Mobile.Droid
{
    public class SwipeMenu : List<SwipeMenuItem>
    {
        int nextIndex;

        public SwipeMenu()
        {
        }

        public void AddRange(IEnumerable<SwipeMenuItem> items)
        {
            foreach (var item in items)
            {
                Add(item);
            }
        }

        /// <summary>
        /// This Add hides List.Add instead of overriding it, so items added through a List
        /// reference get no Id.
        /// </summary>
        public void Add(SwipeMenuItem item)
        {
            item.Id = nextIndex++;
            base.Add(item);
        }

        public SwipeMenu(IEnumerable<SwipeMenuItem> items)
        {
            AddRange(items);
        }

        public static SwipeMenu Create(params SwipeMenuItem[] items)
        {
            return new SwipeMenu(items);
        }
    }
}
