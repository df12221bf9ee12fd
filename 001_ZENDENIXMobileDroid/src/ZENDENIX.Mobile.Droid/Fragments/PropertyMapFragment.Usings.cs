using Android.App;
using Android.Appwidget;
using Android.Locations;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;
using ZENDENIX.Mobile.Shared.Sdk;
using View = Android.Views.View;
using AndroidPath = Android.Graphics.Path;
using AndroidColor = Android.Graphics.Color;
using AndroidRectangle = Android.Graphics.Rect;
using AndroidRect = Android.Graphics.RectF;
using AndroidPolyline = Android.Gms.Maps.Model.Polyline;
using ApplicationTheme = ZENDENIX.Mobile.Droid.ApplicationTheme;

namespace ZENDENIX.Mobile.Droid.Fragments
{
    using ZENDENIX.Mobile.Droid.Adapters;
    using ZENDENIX.Mobile.Droid.Controls;
    using ZENDENIX.Mobile.Shared;
    using ZENDENIX.Mobile.Droid.Activities;
}
