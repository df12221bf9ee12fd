/*
 * Pager adapter contract that gives an icon resource id for each page index, plus the page count.
 */
using Android.Runtime;
using AndroidX.Fragment.App;
using AndroidX.ViewPager.Widget;
using ZENDENIX.Mobile.Droid.Adapters;

namespace ZENDENIX.Mobile.Droid
{
    public interface IIconPageAdapter
    {
        int GetIconResId(int index);

        int Count { get; }
    }
}
