/*
 * Enumerations used by the composite fragments: cancel behavior, which composite view to show,
 * ambient column mode, scroll direction and scroll animation.
 */
using Android.Views;
using Android.Widget;
using ZENDENIX.Mobile.Droid.Adapters;

namespace ZENDENIX.Mobile.Droid.Fragments
{
    public enum CancelBehavior
    {
        Disabled = 0,
        StayOnScreen = 1,
        GoBack = 2
    }

    /// <summary>
    /// The members after None are numbered 1 to 5 in order, so Map is 2 and TrafficCountDetails is
    /// 5.
    /// </summary>
    public enum CompositeFragmentType
    {
        None = 0,
        Ambient,
        Map,
        List,
        Details,
        TrafficCountDetails
    }

    public enum AmbientColumnDisplayMode
    {
        Visible = 0,
        Sliver = 1
    }

    public enum ScrollDirection
    {
        Left = 0,
        Right = 1
    }

    public enum ScrollAnimation
    {
        Instant = 0,
        Scroll = 1,
        Resize = 2
    }
}
