/*
 * An ImageView that carries a string cache key, can report a width before layout has run, and
 * releases its bitmap drawable when cleaned up. Callers set CacheKey, may ask for a width, and
 * call CleanUp once the view is done with.
 */
using System;

using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;
using Android.Widget;
using ZENDENIX.Mobile.Shared;


namespace ZENDENIX.Mobile.Droid
{
    public class CachedImageView : ImageView
    {
        protected CachedImageView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public CachedImageView(Context context) : base(context)
        {
        }

        public CachedImageView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public CachedImageView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
        }


        public string CacheKey{ get; set; }

        /// <summary>
        /// Returns the laid-out width when there is one; otherwise it measures with an unspecified
        /// width spec (0) and the given height spec, so the result is the view's own preferred
        /// width.
        /// </summary>
        public int GetMeasuredWidth(int height)
        {
            if (MeasuredWidth > 0)
            {
                return MeasuredWidth;
            }

            Measure(0, height);

            return MeasuredWidth;
        }

        public void CleanUp()
        {
            // Views whose Java peer handle is no longer valid are skipped.
            if (!Handle.IsValid())
            {
                return;
            }
            
            try
            {
                this.Clear();
            }
            catch (Java.Lang.IllegalArgumentException) {}
            
            // The drawable is captured before it is detached, so it can still be disposed
            // afterwards.
            BitmapDrawable image_drawable = Drawable as BitmapDrawable;
            SetImageDrawable(null);
            SetImageBitmap(null);
            
            if (image_drawable != null && image_drawable.Bitmap != null)
            {
                image_drawable.Dispose();
                image_drawable = null;
            }
        }
    }
}
