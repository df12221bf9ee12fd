/*
 * Provides static view animations: fades that also switch a view between visible and gone, a card
 * flip between two views, and width or layout-weight tweens. Fades load animation resources
 * against ApplicationContext.Activity and dispose each animation when it ends. CardFlip drives a
 * ValueAnimator from 0 to 1 and hands every frame to FlipListener, which turns the front view in
 * the first half and the back view in the second, swapping their visibility at the midpoint.
 */
using System;
using System.Linq;
using Android.Animation;
using Android.Annotation;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;

namespace ZENDENIX.Mobile.Droid
{
	public static class AnimationHelper
	{
		#region Methods
		public static Animation FadeInVisible(View view)
		{
			// Only a gone view is reset to visible, clickable and enabled; a view in any other
			// state just gets the fade.
			if(view.Visibility == ViewStates.Gone)
			{
				view.ClearAnimation();
				view.Visibility = ViewStates.Visible;
				view.Clickable = view.Enabled = true;
			}

			var animation = AnimationUtils.LoadAnimation(ApplicationContext.Activity, Resource.Animation.fade_in);
			animation.AnimationEnd += (sender, e) => {
				animation.Dispose();
			};
			view.StartAnimation(animation);
			return animation;
		}

		public static Animation FadeOutGone(View view)
		{
			// Returns null for a view that is already gone, so callers must check the result;
			// otherwise visibility switches to Gone only in the end handler, after the fade has
			// played.
			if(view.Visibility == ViewStates.Gone)
			{
				return null;
			}

			var animation = AnimationUtils.LoadAnimation(ApplicationContext.Activity, Resource.Animation.fade_out);
			animation.AnimationEnd += (sender, e) =>
			{
				view.ClearAnimation();
				view.Visibility = ViewStates.Gone;
				view.Clickable = view.Enabled = false;
				animation.Dispose();
			};
			view.StartAnimation(animation);
			return animation;
		}

		public static void CardFlip(View viewToHide, View viewToShow, bool forward)
		{
			var animator = ValueAnimator.OfFloat(0.0f, 1.0f);
			animator.AddUpdateListener(new FlipListener(viewToHide, viewToShow));
			// Forward runs the flip from front to back; Reverse plays the animator backwards from
			// its end, so the back turns away and the front returns.
			if (forward)
			{
				animator.Start();
			}
			else
			{
				animator.Reverse();
			}
		}

		public static void Width(View view, int start, int finish, int duration = 2000)
		{
			var animator = ValueAnimator.OfInt(start, finish);
			animator.Update += (sender, e) =>
			{
				var value = (int)animator.AnimatedValue;
				var layoutParameters = view.LayoutParameters;
				layoutParameters.Width = value;
				view.LayoutParameters = layoutParameters;
			};
			animator.SetDuration(duration);
			animator.Start();
		}

		public static void Weight(View view, float start, float finish, int duration = 2000)
		{
			var animator = ValueAnimator.OfFloat(start, finish);
			animator.Update += (sender, e) =>
			{
				var value = (float)animator.AnimatedValue;
				// The cast yields null unless the view sits in a LinearLayout, so only such views
				// may be passed.
				var layoutParameters = view.LayoutParameters as LinearLayout.LayoutParams;
				layoutParameters.Weight = value;
				view.LayoutParameters = layoutParameters;
			};
			animator.SetDuration(duration);
			animator.Start();
		}
		#endregion
	}

	public class FlipListener : Java.Lang.Object, ValueAnimator.IAnimatorUpdateListener
	{
		#region Fields
		private View frontView;
		private View backView;

		private bool flipped;
		#endregion

		#region Constructors
		public FlipListener(View front, View back)
		{
			frontView = front;
			backView = back;
			backView.Visibility = ViewStates.Gone;
		}
		#endregion

		#region Methods
		public void OnAnimationUpdate(ValueAnimator animation)
		{
			var value = animation.AnimatedFraction;
			// Scale dips from 1.0 at fraction 0 to 0.625 at 0.5 and back to 1.0 at 1, e.g.
			// fraction 0.25 gives 0.625 + 1.5 × 0.0625 = 0.71875.
			var zoomOut = 0.625f + (1.5f * (value - 0.5f) * (value - 0.5f));

			// The front turns 0 to 90 degrees over the first half and the back from -90 to 0 over
			// the second, so each is edge-on at the midpoint where visibility swaps.
			if (value <= 0.5f)
			{
				frontView.RotationY = 180 * value;
				frontView.ScaleX = zoomOut;
				frontView.ScaleY = zoomOut;

				if (flipped)
				{
					SetStateFlipped(false);
				}
			}
			else
			{
				backView.RotationY = -180 * (1f - value);
				backView.ScaleX = zoomOut;
				backView.ScaleY = zoomOut;
				if (!flipped)
				{
					SetStateFlipped(true);
				}
			}
		}

		private void SetStateFlipped(bool flipped)
		{
			this.flipped = flipped;
			frontView.Visibility = flipped ? ViewStates.Gone : ViewStates.Visible;
			backView.Visibility = flipped ? ViewStates.Visible : ViewStates.Gone;
		}
		#endregion
	}
}
