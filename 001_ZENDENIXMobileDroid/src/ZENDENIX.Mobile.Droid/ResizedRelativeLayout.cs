/*
 * Relative layout that raises Resized after each measure pass, so other code can react to size
 * changes.
 */
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace ZENDENIX.Mobile.Droid
{
    public class ResizedRelativeLayout : RelativeLayout
    {
        public EventHandler Resized;

        protected ResizedRelativeLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public ResizedRelativeLayout(Context context) : base(context) { }

        public ResizedRelativeLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public ResizedRelativeLayout(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { }

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            base.OnMeasure(widthMeasureSpec, heightMeasureSpec);
            // Raised after base.OnMeasure so handlers see the new measured size. It fires on every
            // measure, not only when the size actually changes, and because Resized is a public
            // field any holder can replace or clear it.
            Resized?.Invoke(this, new EventArgs());
        }
    }
}
