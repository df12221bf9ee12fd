/*
 * Changes only the layout width, stepping it on each frame between a width fixed at construction
 * and the target width.
 */
using Android.Views;
using Android.Views.Animations;

namespace ZENDENIX.Mobile.Droid
{
    /// <summary>
    /// Animates a view's width from its current width to the given one.
    /// </summary>
    public class ResizeAnimation : Animation
    {
        private readonly View view;
        private readonly int startWidth;
        private readonly int targetWidth;

        public ResizeAnimation(View view, int targetWidth)
        {
            this.view = view;
            this.targetWidth = targetWidth;

            var layoutParameters = view.LayoutParameters;
            // A non-negative layout width is an exact size; MatchParent and WrapContent are
            // negative, so the view's measured width is used instead.
            startWidth = layoutParameters != null && layoutParameters.Width >= 0 ? layoutParameters.Width : view.Width;
        }

        protected override void ApplyTransformation(float interpolatedTime, Transformation t)
        {
            var layoutParameters = view.LayoutParameters ?? new ViewGroup.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.MatchParent);
            // The width changes linearly with the interpolated time: going from 100 to 300, time
            // 0.5 gives 200.
            layoutParameters.Width = (int)(startWidth + (targetWidth - startWidth) * interpolatedTime);
            view.LayoutParameters = layoutParameters;
            view.RequestLayout();
        }

        public override bool WillChangeBounds()
        {
            return true;
        }
    }
}
