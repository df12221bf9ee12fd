/*
 * An Android Animation that moves a view by changing its RelativeLayout margins frame by frame.
 * The chosen sides (left, right, top, bottom) go from startValue to endValue together, and every
 * unchosen side is set to 0.
 */
using Android.Views;
using Android.Views.Animations;
using Android.Widget;

namespace ZENDENIX.Mobile.Droid
{
	public class MarginAnimation : Animation
	{
		private View view;
		private bool isLeft, isRight, isTop, isBottom;
		private int startValue, endValue;

		public MarginAnimation(View view, bool isLeft, bool isRight, bool isTop, bool isBottom, int startValue, int endValue)
		{
			this.view = view;
			this.isLeft = isLeft;
			this.isRight = isRight;
			this.isTop = isTop;
			this.isBottom = isBottom;
			this.startValue = startValue;
			this.endValue = endValue;
		}

		protected override void ApplyTransformation(float interpolatedTime, Transformation t)
		{
			// Linear interpolation truncated to an int, e.g. start 0, end 100 and time 0.25 give
			// 25.
			int value = startValue + (int)((endValue - startValue) * interpolatedTime);

			// The view's layout parameters must be RelativeLayout.LayoutParams, otherwise this
			// cast throws.
			RelativeLayout.LayoutParams p = (RelativeLayout.LayoutParams)view.LayoutParameters;
			p.SetMargins(isLeft ? value : 0, isTop ? value : 0, isRight ? value : 0, isBottom ? value : 0);

			view.LayoutParameters = p;
		}

		public override void Initialize(int width, int height, int parentWidth, int parentHeight)
		{
			base.Initialize(width, height, parentWidth, parentHeight);
		}

		/// <summary>
		/// Returning true tells Android the animation changes the view's size or position.
		/// </summary>
		public override bool WillChangeBounds()
		{
			return true;
		}
	}
}
