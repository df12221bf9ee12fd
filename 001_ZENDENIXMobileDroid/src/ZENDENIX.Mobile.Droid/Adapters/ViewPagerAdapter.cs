using System;
using Android.Runtime;
using Android.Views;
using AndroidX.ViewPager.Widget;

namespace ZENDENIX.Mobile.Droid.Adapters
{
    /// <summary>
    /// A pager adapter whose pages are plain views: subclasses build the view of a page, the adapter adds it to the pager and removes it again.
    /// </summary>
    public abstract class ViewPagerAdapter : PagerAdapter
    {
        protected ViewPagerAdapter()
        {
        }

        protected ViewPagerAdapter(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        /// <summary>
        /// InstantiateItem adds the returned view to the pager, so the view must not already have a
        /// parent.
        /// </summary>
        public abstract View GetView(int position, ViewPager pager);

        public override Java.Lang.Object InstantiateItem(ViewGroup container, int position)
        {
            var view = GetView(position, (ViewPager)container);
            container.AddView(view);
            return view;
        }

        public override void DestroyItem(ViewGroup container, int position, Java.Lang.Object @object)
        {
            if (@object is View view)
            {
                container.RemoveView(view);
            }
        }

        /// <summary>
        /// A page's key is the view itself, since InstantiateItem returns it.
        /// </summary>
        public override bool IsViewFromObject(View view, Java.Lang.Object @object)
        {
            return view == @object;
        }
    }
}
