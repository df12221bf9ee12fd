using System;
using Android.Views;

namespace ZENDENIX.Mobile.Droid
{
    public static class ViewMeasureExtensions
    {
        /// <summary>
        /// Measures the height the view needs at the given width (the screen's when none is given), giving it layout parameters of the given type
        /// (its parent's kind) when it has none yet.
        /// </summary>
        /// <param name="width">The width to measure at, in pixels.</param>
        /// <param name="exactWidth">True to lay the view out at exactly that width, false to let it take up to that width.</param>
        public static int GetMeasuredHeight<TLayoutParams>(this View view, int width = 0, bool exactWidth = false) where TLayoutParams : ViewGroup.LayoutParams
        {
            if (view.LayoutParameters == null)
            {
                // TLayoutParams needs a (width, height) constructor, or Activator throws. The
                // defaults are match-parent width and wrap-content height.
                view.LayoutParameters = (TLayoutParams)Activator.CreateInstance(typeof(TLayoutParams), ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
            }

            // Zero or a negative width means the screen's width in pixels.
            if (width <= 0)
            {
                width = view.Resources.DisplayMetrics.WidthPixels;
            }

            var widthSpec = View.MeasureSpec.MakeMeasureSpec(width, exactWidth ? MeasureSpecMode.Exactly : MeasureSpecMode.AtMost);
            // An unspecified height lets the view take all the height it asks for, so the result
            // is its full content height.
            var heightSpec = View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified);
            view.Measure(widthSpec, heightSpec);

            return view.MeasuredHeight;
        }
    }
}
