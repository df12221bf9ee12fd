// Stand-in for AndroidX.ViewPager.Widget.ViewPager and PagerAdapter (Xamarin.AndroidX.ViewPager).
// The pager shows its current page: LayoutRows (called by the host) asks the adapter to instantiate it.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace AndroidX.ViewPager.Widget
{
    public abstract partial class PagerAdapter : Java.Lang.Object
    {
        public const int PositionUnchanged = -1;
        public const int PositionNone = -2;

        protected PagerAdapter()
        {
        }

        protected PagerAdapter(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        internal event Action DataSetChanged;

        public abstract int Count { get; }

        public abstract bool IsViewFromObject(View view, Java.Lang.Object @object);

        public virtual Java.Lang.Object InstantiateItem(ViewGroup container, int position)
        {
            throw new NotSupportedException("Required method InstantiateItem was not overridden");
        }

        public virtual void DestroyItem(ViewGroup container, int position, Java.Lang.Object @object)
        {
            throw new NotSupportedException("Required method DestroyItem was not overridden");
        }

        public virtual void StartUpdate(ViewGroup container)
        {
        }

        public virtual void FinishUpdate(ViewGroup container)
        {
        }

        public virtual int GetItemPosition(Java.Lang.Object @object)
        {
            return PositionUnchanged;
        }

        public virtual IParcelable SaveState()
        {
            return null;
        }

        public virtual void NotifyDataSetChanged()
        {
            DataSetChanged?.Invoke();
        }
    }

    public partial class ViewPager : ViewGroup
    {
        private PagerAdapter adapter;
        private int currentItem;
        private int shownPosition = -1;
        private Java.Lang.Object shownObject;
        private readonly List<IOnPageChangeListener> listeners = new List<IOnPageChangeListener>();

        public ViewPager(Context context) : base(context)
        {
        }

        public ViewPager(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        protected ViewPager(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public event EventHandler<PageSelectedEventArgs> PageSelected;
        public event EventHandler<PageScrolledEventArgs> PageScrolled;
        public event EventHandler<PageScrollStateChangedEventArgs> PageScrollStateChanged;

        public int OffscreenPageLimit { get; set; } = 1;

        public PagerAdapter Adapter
        {
            get => adapter;
            set
            {
                if (adapter != null)
                {
                    adapter.DataSetChanged -= OnDataSetChanged;
                    DestroyShown();
                }
                adapter = value;
                currentItem = 0;
                if (adapter != null)
                {
                    adapter.DataSetChanged += OnDataSetChanged;
                }
            }
        }

        public int CurrentItem
        {
            get => currentItem;
            set => SetCurrentItem(value, true);
        }

        public void SetCurrentItem(int item)
        {
            SetCurrentItem(item, true);
        }

        /// <summary>
        /// smoothScroll is ignored: the page switches at once, and no scroll or scroll-state events
        /// are sent, unlike an animated AndroidX scroll.
        /// </summary>
        public void SetCurrentItem(int item, bool smoothScroll)
        {
            if (adapter == null || adapter.Count == 0)
            {
                return;
            }
            item = Math.Max(0, Math.Min(adapter.Count - 1, item));
            bool changed = item != currentItem;
            currentItem = item;
            Populate();
            if (changed)
            {
                DispatchPageSelected(item);
            }
        }

        // Swipes one page to the left or right, as the user would.
        public void Swipe(bool toNext)
        {
            if (adapter == null)
            {
                return;
            }
            int target = currentItem + (toNext ? 1 : -1);
            if (target < 0 || target >= adapter.Count)
            {
                return;
            }
            // The swipe is reduced to dragging, one OnPageScrolled at the new page with zero
            // offset, selection, then idle. AndroidX reports many scroll steps and goes through
            // the settling state (2) before idle.
            DispatchScrollState(1);
            currentItem = target;
            Populate();
            DispatchPageScrolled(target);
            DispatchPageSelected(target);
            DispatchScrollState(0);
        }

        public void AddOnPageChangeListener(IOnPageChangeListener listener)
        {
            listeners.Add(listener);
        }

        public override void LayoutRows()
        {
            Populate();
            LayoutChildRows();
        }

        private void OnDataSetChanged()
        {
            if (shownObject == null)
            {
                return;
            }
            if (adapter.GetItemPosition(shownObject) == PagerAdapter.PositionNone)
            {
                DestroyShown();
            }
            if (adapter.Count > 0 && currentItem >= adapter.Count)
            {
                currentItem = adapter.Count - 1;
            }
            Populate();
        }

        /// <summary>
        /// Only the current page is kept instantiated, whatever OffscreenPageLimit holds, while
        /// AndroidX also keeps that many neighbouring pages on each side.
        /// </summary>
        private void Populate()
        {
            if (adapter == null)
            {
                return;
            }
            if (adapter.Count == 0)
            {
                DestroyShown();
                return;
            }
            if (shownObject != null && shownPosition == currentItem)
            {
                return;
            }
            adapter.StartUpdate(this);
            if (shownObject != null)
            {
                adapter.DestroyItem(this, shownPosition, shownObject);
                shownObject = null;
                shownPosition = -1;
            }
            shownObject = adapter.InstantiateItem(this, currentItem);
            shownPosition = currentItem;
            adapter.FinishUpdate(this);
        }

        private void DestroyShown()
        {
            if (shownObject != null && adapter != null)
            {
                adapter.StartUpdate(this);
                adapter.DestroyItem(this, shownPosition, shownObject);
                adapter.FinishUpdate(this);
            }
            shownObject = null;
            shownPosition = -1;
        }

        private void DispatchPageSelected(int position)
        {
            foreach (IOnPageChangeListener listener in listeners.ToArray())
            {
                listener.OnPageSelected(position);
            }
            PageSelected?.Invoke(this, new PageSelectedEventArgs(position));
        }

        private void DispatchPageScrolled(int position)
        {
            foreach (IOnPageChangeListener listener in listeners.ToArray())
            {
                listener.OnPageScrolled(position, 0f, 0);
            }
            PageScrolled?.Invoke(this, new PageScrolledEventArgs(position, 0f, 0));
        }

        private void DispatchScrollState(int state)
        {
            foreach (IOnPageChangeListener listener in listeners.ToArray())
            {
                listener.OnPageScrollStateChanged(state);
            }
            PageScrollStateChanged?.Invoke(this, new PageScrollStateChangedEventArgs(state));
        }

        public interface IOnPageChangeListener : IJavaObject
        {
            void OnPageScrolled(int position, float positionOffset, int positionOffsetPixels);
            void OnPageSelected(int position);
            void OnPageScrollStateChanged(int state);
        }

        public partial class SimpleOnPageChangeListener : Java.Lang.Object, IOnPageChangeListener
        {
            public virtual void OnPageScrolled(int position, float positionOffset, int positionOffsetPixels)
            {
            }

            public virtual void OnPageSelected(int position)
            {
            }

            public virtual void OnPageScrollStateChanged(int state)
            {
            }
        }

        public class PageSelectedEventArgs : EventArgs
        {
            public PageSelectedEventArgs(int position)
            {
                Position = position;
            }

            public int Position { get; }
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
            public float PositionOffset { get; }
            public int PositionOffsetPixels { get; }
        }

        public class PageScrollStateChangedEventArgs : EventArgs
        {
            public PageScrollStateChangedEventArgs(int state)
            {
                State = state;
            }

            public int State { get; }
        }
    }
}
