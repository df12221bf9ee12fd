/*
 * Pages a set of key/value columns sideways, showing visibleColumns columns per page. Each page is
 * an inflated scroller whose ListView gets that page's columns through
 * PropertyDetailsPagerListAdapter. GetVisibleLists slices the lists field for a page, and Count,
 * InstantiateItem, Update and the PageSelected handler all share that field. AdjustPagerHeight
 * sets the pager's height when page 0 is built and again on each page selection, so the pager fits
 * the shown page. OnDestroy, also run from Dispose, removes page views and can dispose the pager.
 */
using System.Collections.Generic;
using System.Linq;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.ViewPager.Widget;
using Java.Lang;
using ZENDENIX.Mobile.Shared;

namespace ZENDENIX.Mobile.Droid.Adapters
{
    /// <summary>
    /// The PropertyDetailsPagerAdapter is used for sliding left-right
    /// to view items in the property details page.
    /// </summary>
    public class PropertyDetailsPagerAdapter : PagerAdapter
    {
        private View layoutView;
        private ViewPager pager;
        /// <summary>
        /// Each inner list is one column of key/value rows; a page shows visibleColumns of them
        /// side by side.
        /// </summary>
        private List<List<KeyValuePair<string,string>>> lists;
        /// <summary>
        /// Columns per page; it must be at least one because Count divides by it.
        /// </summary>
        private int visibleColumns;

        protected PropertyDetailsPagerAdapter(System.IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        { }

        public PropertyDetailsPagerAdapter(View layoutView, List<List<KeyValuePair<string,string>>> lists, int visibleColumns = 1)
        {
            this.layoutView = layoutView;
            pager = layoutView.FindViewById<ViewPager>(Resource.Id.pager);
            // The number of columns is never less than the page count, so this limit keeps every
            // page instantiated rather than dropping off-screen ones.
            pager.OffscreenPageLimit = lists.Count;
            this.lists = lists;
            this.visibleColumns = visibleColumns;
            UpdateSwipeHeader();

            // This is necessary to fix the problem of the height not adjusting for pages that
            // have a different amount of content
            pager.PageSelected += (sender, e) =>
            {
                // Recomputes the selected page's columns and takes the pager child at the same
                // index as that page's view.
                List<List<KeyValuePair<string,string>>> visibleLists = GetVisibleLists(e.Position);
                AdjustPagerHeight(((ViewGroup)pager).GetChildAt(e.Position), visibleLists.Count);
            };
        }

        private void UpdateSwipeHeader()
        {
            var noImageView = layoutView.FindViewById<CachedImageView>(Resource.Id.none);
            var noImageTextView = layoutView.FindViewById<TextView>(Resource.Id.noPhoto);
            // With 3 columns and visibleColumns 3 there is a single page, so both views are
            // hidden; with 4 columns they show.
            bool moreToSwipe = lists.Count > visibleColumns;
            noImageView.Visibility = noImageTextView.Visibility = moreToSwipe ? ViewStates.Visible : ViewStates.Gone;
        }

        public void Update(List<List<KeyValuePair<string,string>>> lists)
        {
            // Detaching and reattaching the adapter makes the ViewPager drop its current pages and
            // build new ones from the replaced lists; the header is refreshed last because the
            // page count may have changed.
            pager.Adapter = null;
            this.lists = lists;
            pager.Adapter = this;
            pager.Adapter.NotifyDataSetChanged();
            UpdateSwipeHeader();
        }

        public override Object InstantiateItem(ViewGroup container, int position)
        {
            // Build the object to populate for this page view
            View view = ((LayoutInflater)ApplicationContext.Activity.GetSystemService(Android.Content.Context.LayoutInflaterService))
                .Inflate(Resource.Layout.property_detail_scroller, null);
            ListView listView = view.FindViewById<ListView>(Resource.Id.list);
            var visibleLists = GetVisibleLists(position);
            // The page's ListView gets all of the page's columns at once, and the list adapter
            // spreads them over the extra value views of each row.
            listView.Adapter = new PropertyDetailsPagerListAdapter(Resource.Layout.property_detail_item, visibleLists, true);
            // Sizing the ListView to its rows gives the page a full content height for
            // AdjustPagerHeight to measure.
            listView.SetHeightBasedOnChildren();
            ((ViewPager)pager).AddView(view);

            // First page seems to get a miscalculated height, so fix it
            if (position == 0)
            {
                AdjustPagerHeight(view, visibleLists.Count);
            }

            // The inflated view is itself the page key, which IsViewFromObject and DestroyItem
            // rely on.
            return view;
        }

        /// <summary>
        /// Fixes pagers that contain different amounts of data by adjusting
        /// the height to be large enough to fit the column with the most
        /// data.
        /// </summary>
        /// <param name="pagerItemView">The container object for the item.</param>
        /// <param name="visibleListCount">The number of lists to be displayed.</param>
        private void AdjustPagerHeight(View pagerItemView, int visibleListCount)
        {
            if (pagerItemView != null)
            {
                // Before the first layout the pager width is 0, so the screen width is used for
                // measuring instead.
                int width = pager.Width > 0 ? pager.Width : ScreenHelper.GetDimensions().X;
                var layoutParams = pager.LayoutParameters;
                // The page is measured at that width, and the result becomes the pager's fixed
                // height.
                layoutParams.Height = pagerItemView.GetMeasuredHeight<ViewGroup.LayoutParams>(width, true);
                pager.LayoutParameters = layoutParams;
            }
        }

        private List<List<KeyValuePair<string, string>>> GetVisibleLists(int position)
        {
            // Example: 5 columns, visibleColumns 2, position 2 gives start 4 and leftover -1, so
            // start becomes 3 and the page shows columns 3 and 4 instead of column 4 alone.
            var start = position * visibleColumns;
            var elementsLeftOver = lists.Count - (start + visibleColumns);
            
            // Only later pages are shifted back; page 0 with fewer columns than visibleColumns
            // just returns the columns that exist.
            if (start > 0 && elementsLeftOver < 0)
            {
                start += elementsLeftOver;
            }

            return lists.Skip(start).Take(visibleColumns).ToList();
        }

        public override void DestroyItem(ViewGroup container, int position, Object @object)
        {
            ((ViewGroup)pager).RemoveView(@object as View);
        }

        public override bool IsViewFromObject(View view, Object obj)
        {
            return view == obj;
        }

        public override IParcelable SaveState()
        {
            // No state is saved, so pages are rebuilt from lists.
            return null;
        }

        public override void StartUpdate(ViewGroup container)
        { }

        public override void FinishUpdate(ViewGroup container)
        { }

        /// <summary>
        /// Jumps without animation; index is a page index, not a column index.
        /// </summary>
        public void UpdateVisibleItem(int index)
        {
            pager.SetCurrentItem(index, false);
        }

        public override int Count
        {
            get
            {
                // Ceiling division: 5 columns at 2 per page gives 2 remainder 1, so 3 pages, while
                // 4 columns gives 2.
                if (lists.Count % visibleColumns == 0)
                {
                    return lists.Count / visibleColumns;
                }
                return (lists.Count / visibleColumns) + 1;
            }
        }

        protected override void Dispose(bool disposing)
        {
            // On the finalizer path (disposing false) the pager is left untouched.
            if (disposing)
            {
                OnDestroy(true);
            }
            base.Dispose(disposing);
        }


        public virtual void OnDestroy(bool disposeViewPager)
        {
            // Skips the work once the pager is nulled or its Java handle is gone, so repeated
            // calls do nothing.
            if (pager != null && pager.Handle.IsValid())
            {
                DestroyItems();
                // With false, page views are removed but the pager itself stays usable.
                if (disposeViewPager)
                {
                    pager.Dispose();
                    pager = null;
                }
            }
        }

        private void DestroyItems()
        {
            // Walks children from the last one down, so removing a view does not shift the indexes
            // still to visit.
            for (int i = pager.ChildCount - 1; i > 0; i--)
            {
                var child = pager.GetChildAt(i);
                if (child != null)
                {
                    DestroyItem(pager, i, child);
                }
            }
        }

        /// <summary>
        /// Returns the lists most recently given to the constructor or Update.
        /// </summary>
        public List<List<KeyValuePair<string,string>>> Lists
        {
            get { return lists; }
        }

    }
}
