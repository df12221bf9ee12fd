/*
 * Passes each ViewPager page callback to every added listener in turn, so a single registration on
 * a pager reaches several listeners.
 */
using System.Collections.Generic;
using AndroidX.ViewPager.Widget;

namespace ZENDENIX.Mobile.Droid
{
    /// <summary>
    /// A page change listener that passes each call on to the listeners added to it, in the order they were added.
    /// </summary>
    public class DelegatingPageChangedListener : Java.Lang.Object, ViewPager.IOnPageChangeListener
    {
        private readonly List<ViewPager.IOnPageChangeListener> listeners = new List<ViewPager.IOnPageChangeListener>();

        public void AddPageChangeListener(ViewPager.IOnPageChangeListener listener)
        {
            // Null listeners and listeners already added are ignored, so no listener is called
            // twice for one event.
            if (listener != null && !listeners.Contains(listener))
            {
                listeners.Add(listener);
            }
        }

        public void OnPageScrolled(int position, float positionOffset, int positionOffsetPixels)
        {
            // Iterating over a copy lets a listener add another during the callback without
            // changing the list under the loop; the new listener is first called on the next
            // event.
            foreach (var listener in listeners.ToArray())
            {
                listener.OnPageScrolled(position, positionOffset, positionOffsetPixels);
            }
        }

        public void OnPageSelected(int position)
        {
            foreach (var listener in listeners.ToArray())
            {
                listener.OnPageSelected(position);
            }
        }

        public void OnPageScrollStateChanged(int state)
        {
            foreach (var listener in listeners.ToArray())
            {
                listener.OnPageScrollStateChanged(state);
            }
        }
    }
}
