/*
 * Event argument classes that carry the values of ViewPager page callbacks and of tab reselection,
 * each set once in its constructor.
 */
using System;

namespace ZENDENIX.Mobile.Droid
{
    public class PageScrollStateChangedEventArgs : EventArgs
    {
        public PageScrollStateChangedEventArgs(int state)
        {
            State = state;
        }

        /// <summary>
        /// A ViewPager scroll state: 0 idle, 1 dragging, 2 settling.
        /// </summary>
        public int State { get; }
    }

    public class PageScrolledEventArgs : EventArgs
    {
        public PageScrolledEventArgs(int position, float positionOffset, int positionOffsetPixels)
        {
            Position = position;
            PositionOffset = positionOffset;
            PositionOffsetPixels = positionOffsetPixels;
        }

        public int Position { get; }
        /// <summary>
        /// The fraction, from 0 up to but not including 1, of the way from Position to the next
        /// page.
        /// </summary>
        public float PositionOffset { get; }
        public int PositionOffsetPixels { get; }
    }

    public class PageSelectedEventArgs : EventArgs
    {
        public PageSelectedEventArgs(int position)
        {
            Position = position;
        }

        public int Position { get; }
    }

    public class TabReselectedEventArgs : EventArgs
    {
        public TabReselectedEventArgs(int position)
        {
            Position = position;
        }

        public int Position { get; }
    }
}
