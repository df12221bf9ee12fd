/*
 * Lists the three kinds of photo view: photo, overhead and street, numbered 0 to 2.
 */
using System;
using Android.App;
using Android.Graphics;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using ZENDENIX.Mobile.Droid.Controls;
using Object = Java.Lang.Object;

namespace ZENDENIX.Mobile.Droid.Adapters
{
    public enum PhotoViewType
    {
        PhotoView = 0,
        OverheadView,
        StreetView,
    }
}
