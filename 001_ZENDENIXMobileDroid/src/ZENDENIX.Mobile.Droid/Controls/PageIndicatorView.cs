/*
 * Declares the four event-handler delegates for pager events: scroll-state changes, scroll
 * progress, page selection and reselection of the current tab. Each takes a sender and its own
 * args type.
 */
using System;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Views;
using Android.Util;
using AndroidX.ViewPager.Widget;
using Object = Java.Lang.Object;

namespace ZENDENIX.Mobile.Droid
{
    public delegate void PageScrollStateChangedEventHandler(object sender, PageScrollStateChangedEventArgs args);

    public delegate void PageScrolledEventHandler(object sender, PageScrolledEventArgs args);

    public delegate void PageSelectedEventHandler(object sender, PageSelectedEventArgs args);

    public delegate void TabReselectedEventHandler(object sender, TabReselectedEventArgs args);
}
