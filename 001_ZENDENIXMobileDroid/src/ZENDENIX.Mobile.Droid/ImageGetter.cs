/*
 * Html image getter that supplies no drawable: GetDrawable returns null for every source string it
 * receives.
 */
using System;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Graphics.Drawables.Shapes;
using Android.Runtime;
using static Android.Text.Html;
using Android.Widget;
using Java.IO;
using Java.Net;
using Java.Util;
using Java.Util.Concurrent;

namespace ZENDENIX.Mobile.Droid
{
    public class ImageGetter : Java.Lang.Object, Android.Text.Html.IImageGetter
    {
        public ImageGetter() { }

        public Drawable GetDrawable(string source)
        {
            return null;
        }
    }
}
