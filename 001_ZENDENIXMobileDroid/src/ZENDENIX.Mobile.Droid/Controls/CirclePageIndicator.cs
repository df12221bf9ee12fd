/*
 * Tracks which page of a bound ViewPager is current and redraws when that changes, counting a
 * LoopViewPager's real pages rather than its wrapped ones. SetViewPager registers the indicator as
 * the pager's page change listener and reads the starting page. Page callbacks then update
 * currentPage and are passed on to the one listener given through AddOnPageChangeListener. A
 * LoopViewPager keeps only one outer listener, so binding the indicator takes that slot, and other
 * code must listen through the indicator.
 */
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using AndroidX.ViewPager.Widget;

namespace ZENDENIX.Mobile.Droid
{
    /// <summary>
    /// A row of dots under a view pager, one per page, the current page's dot filled.
    /// </summary>
    public class CirclePageIndicator : View, IPageIndicator
    {
        private ViewPager viewPager;
        private ViewPager.IOnPageChangeListener listener;
        private int currentPage;

        protected CirclePageIndicator(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public CirclePageIndicator(Context context) : base(context)
        {
        }

        public CirclePageIndicator(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        /// <summary>
        /// The number of dots: the pages of the pager's adapter.
        /// </summary>
        public int PageCount
        {
            get
            {
                // viewPager is typed as ViewPager, so its Adapter is the looping wrapper; the
                // LoopViewPager property returns the real adapter instead, so three real pages
                // give three dots, not five.
                var adapter = viewPager is LoopViewPager loopViewPager ? loopViewPager.Adapter : viewPager?.Adapter;
                return adapter?.Count ?? 0;
            }
        }

        public int CurrentItem
        {
            get => currentPage;
            set
            {
                if (viewPager == null)
                {
                    throw new InvalidOperationException("ViewPager has not been bound.");
                }

                if (viewPager is LoopViewPager loopViewPager)
                {
                    // The cast is needed because LoopViewPager hides SetCurrentItem with new;
                    // through a ViewPager reference the call would skip the conversion from real
                    // to wrapped positions.
                    loopViewPager.SetCurrentItem(value, true);
                }
                else
                {
                    viewPager.SetCurrentItem(value, true);
                }

                currentPage = value;
                Invalidate();
            }
        }

        public void SetViewPager(ViewPager view)
        {
            // Binding the same pager again returns before a second listener registration.
            if (viewPager == view)
            {
                return;
            }

            if (view.Adapter == null)
            {
                throw new InvalidOperationException("ViewPager does not have adapter instance.");
            }

            viewPager = view;

            if (view is LoopViewPager loopViewPager)
            {
                loopViewPager.AddOnPageChangeListener(this);
                currentPage = loopViewPager.CurrentItem;
            }
            else
            {
                view.AddOnPageChangeListener(this);
                currentPage = view.CurrentItem;
            }

            Invalidate();
        }

        public void SetViewPager(ViewPager view, int initialPosition)
        {
            SetViewPager(view);
            CurrentItem = initialPosition;
        }

        public void AddOnPageChangeListener(ViewPager.IOnPageChangeListener listener)
        {
            // Only one listener is kept; a later call replaces it.
            this.listener = listener;
        }

        public void NotifyDataSetChanged()
        {
            // Keeps the current page in range after pages were removed: with currentPage 4 and
            // three pages it becomes 2, and with no pages it becomes 0.
            if (currentPage >= PageCount)
            {
                currentPage = Math.Max(0, PageCount - 1);
            }

            Invalidate();
        }

        public void OnPageScrolled(int position, float positionOffset, int positionOffsetPixels)
        {
            listener?.OnPageScrolled(position, positionOffset, positionOffsetPixels);
        }

        public void OnPageSelected(int position)
        {
            currentPage = position;
            Invalidate();

            listener?.OnPageSelected(position);
        }

        public void OnPageScrollStateChanged(int state)
        {
            listener?.OnPageScrollStateChanged(state);
        }
    }
}
