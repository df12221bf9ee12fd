/*
 * Makes a ViewPager's pages wrap around by giving the base pager a wrapper adapter with one extra
 * page at each end, and translating between the wrapper's positions and the real adapter's. The
 * hiding Adapter, CurrentItem and SetCurrentItem members take and return real positions, while
 * base calls use wrapped ones. A private listener, registered with the base pager on construction,
 * converts callbacks for the single outer listener. Once scrolling stops on an end copy, it jumps
 * without animation to the matching real page. Adapters with fewer than two pages are not padded.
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
    /// A view pager whose pages go round: swiping past the last page shows the first one and back. Its adapter, current item and
    /// page change listener use the real page positions.
    /// </summary>
    public class LoopViewPager : ViewPager
    {
        private PagerAdapter realAdapter;
        private LoopPagerAdapterWrapper wrapper;
        /// <summary>
        /// The last real position reported to the outer listener, kept so a jump from an end copy
        /// to its real page is not reported twice; -1 means nothing has been reported yet.
        /// </summary>
        private int lastRealPosition = -1;

        protected LoopViewPager(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public LoopViewPager(Context context) : base(context)
        {
            Init();
        }

        public LoopViewPager(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Init();
        }

        private void Init()
        {
            base.AddOnPageChangeListener(new LoopPageChangeListener(this));
        }

        /// <summary>
        /// The listener that hears of page changes, in real positions.
        /// </summary>
        public IOnPageChangeListener OuterPageChangeListener { get; private set; }

        public new PagerAdapter Adapter
        {
            get => realAdapter;
            set
            {
                realAdapter = value;
                wrapper = value == null ? null : new LoopPagerAdapterWrapper(value);
                // Resetting lets the new adapter's first selection be reported even when it has
                // the same real position as the old one.
                lastRealPosition = -1;
                base.Adapter = wrapper;

                if (wrapper != null)
                {
                    // Starts on real page 0, which is wrapped position 1 when the adapter loops.
                    base.SetCurrentItem(wrapper.ToInnerPosition(0), false);
                }
            }
        }

        public new int CurrentItem
        {
            // Reads the base position and maps it to a real one; with no adapter it returns 0.
            get => wrapper == null ? 0 : wrapper.ToRealPosition(base.CurrentItem);
            set => SetCurrentItem(value, true);
        }

        public new void SetCurrentItem(int item)
        {
            SetCurrentItem(item, true);
        }

        public new void SetCurrentItem(int item, bool smoothScroll)
        {
            if (wrapper == null)
            {
                return;
            }

            base.SetCurrentItem(wrapper.ToInnerPosition(item), smoothScroll);
        }

        /// <summary>
        /// Sets the listener that hears of page changes (there is one; a later one takes its place).
        /// </summary>
        public new void AddOnPageChangeListener(IOnPageChangeListener listener)
        {
            OuterPageChangeListener = listener;
        }

        private class LoopPageChangeListener : Java.Lang.Object, IOnPageChangeListener
        {
            private readonly LoopViewPager pager;

            public LoopPageChangeListener(LoopViewPager pager)
            {
                this.pager = pager;
            }

            public void OnPageScrolled(int position, float positionOffset, int positionOffsetPixels)
            {
                if (pager.wrapper != null)
                {
                    pager.OuterPageChangeListener?.OnPageScrolled(pager.wrapper.ToRealPosition(position), positionOffset, positionOffsetPixels);
                }
            }

            public void OnPageSelected(int position)
            {
                if (pager.wrapper == null)
                {
                    return;
                }

                var realPosition = pager.wrapper.ToRealPosition(position);
                // Drops a selection whose real position was just reported, as when an end copy and
                // its real page map to the same page.
                if (realPosition != pager.lastRealPosition)
                {
                    pager.lastRealPosition = realPosition;
                    pager.OuterPageChangeListener?.OnPageSelected(realPosition);
                }
            }

            public void OnPageScrollStateChanged(int state)
            {
                var wrapper = pager.wrapper;
                // State 0 is ViewPager's idle state: scrolling has settled.
                if (wrapper != null && state == 0)
                {
                    var position = ((ViewPager)pager).CurrentItem;
                    // The round trip leaves a real page's position unchanged but moves an end copy
                    // onto its real page, for example wrapped 4 to wrapped 1 when there are three
                    // pages.
                    var innerPosition = wrapper.ToInnerPosition(wrapper.ToRealPosition(position));
                    // The cast calls ViewPager's own SetCurrentItem, which takes a wrapped
                    // position, rather than this class's, which would add one again.
                    if (innerPosition != position)
                    {
                        ((ViewPager)pager).SetCurrentItem(innerPosition, false);
                    }
                }

                pager.OuterPageChangeListener?.OnPageScrollStateChanged(state);
            }
        }

        /// <summary>
        /// Shows the real pages with a copy of the last one before the first and a copy of the first one after the last.
        /// </summary>
        private class LoopPagerAdapterWrapper : PagerAdapter
        {
            private readonly PagerAdapter adapter;

            public LoopPagerAdapterWrapper(PagerAdapter adapter)
            {
                this.adapter = adapter;
            }

            /// <summary>
            /// Pages are padded only when there are two or more; with zero or one there is nothing
            /// to wrap to.
            /// </summary>
            private bool Loops => adapter.Count > 1;

            public override int Count => Loops ? adapter.Count + 2 : adapter.Count;

            public int ToRealPosition(int position)
            {
                if (!Loops)
                {
                    return position;
                }

                // With three pages, wrapped 0 gives (0-1)%3 = -1, raised to 2, the copy of the
                // last page; wrapped 4 gives 3%3 = 0, the copy of the first page.
                var realPosition = (position - 1) % adapter.Count;
                return realPosition < 0 ? realPosition + adapter.Count : realPosition;
            }

            public int ToInnerPosition(int realPosition)
            {
                return Loops ? realPosition + 1 : realPosition;
            }

            public override Java.Lang.Object InstantiateItem(ViewGroup container, int position)
            {
                // Both end copies are built by the real adapter at real positions, so it may be
                // asked for the same real position at two wrapped positions.
                return adapter.InstantiateItem(container, ToRealPosition(position));
            }

            public override void DestroyItem(ViewGroup container, int position, Java.Lang.Object @object)
            {
                adapter.DestroyItem(container, ToRealPosition(position), @object);
            }

            public override bool IsViewFromObject(View view, Java.Lang.Object @object)
            {
                return adapter.IsViewFromObject(view, @object);
            }

            public override int GetItemPosition(Java.Lang.Object @object)
            {
                return adapter.GetItemPosition(@object);
            }

            public override void StartUpdate(ViewGroup container)
            {
                adapter.StartUpdate(container);
            }

            public override void FinishUpdate(ViewGroup container)
            {
                adapter.FinishUpdate(container);
            }
        }
    }
}
