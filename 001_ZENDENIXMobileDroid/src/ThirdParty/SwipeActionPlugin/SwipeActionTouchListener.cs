/*
 * Runs the same swipe gesture as the list-wide listener, but expects to be set on a
 * SwipeContainerView itself and handles all four phases in one switch. The touched view is taken
 * as the container, its Position comes from the container rather than a hit test, and one
 * SwipeBehaviorData made in the constructor is reused for every gesture.
 */
using System;
using Android.Views;
using Android.Widget;

namespace ZENDENIX.Mobile.Droid
{
	public class SwipeActionTouchListener : SwipeActionTouchListenerBase
	{
		public SwipeActionTouchListener(View view, ISwipeBehaviorListener swipeBehaviorListener) : base(view.Context, swipeBehaviorListener)
		{
			currentlySwiped = new SwipeBehaviorData();
		}

		/// <summary>
		/// Same mapping as the list listener: closed rows ask Left for drags of zero or less and
		/// Right for positive ones, and open rows the reverse.
		/// </summary>
		protected override SwipeabilityResult IsValidSwipe(float deltaX, int swipePosition, View view)
		{
			var v = view?.Parent as SwipeContainerView;

			if (v != null)
			{
				bool swipeToward = deltaX > 0;
				bool swipeAway = swipeToward ^ v.Opened;

				if (!swipeToward ^ v.Opened) //go left
				{
					return swipeBehaviorListener.CanSwipe(swipePosition, SwipeDirection.Left, view);
				}
				else if (swipeAway) //go right
				{
					return swipeBehaviorListener.CanSwipe(swipePosition, SwipeDirection.Right, view);
				}
				return SwipeabilityResult.False;
			}
			return base.IsValidSwipe(deltaX, swipePosition, view);
		}

		public override bool OnTouch(View view, MotionEvent motionEvent)
		{
			switch (motionEvent.ActionMasked)
			{
				case MotionEventActions.Down:
					// A view that is not a SwipeContainerView leaves the container null, so
					// ContentView is null and no tracker starts.
					currentlySwiped.SwipeContainer = view as SwipeContainerView;
					if (currentlySwiped.ContentView != null)
					{
						downX = motionEvent.RawX;
						downY = motionEvent.RawY;

						// The tracker is obtained only if at least one direction is allowed; every
						// later phase does nothing without it.
						if (swipeBehaviorListener.CanSwipe(currentlySwiped.Position, SwipeDirection.Left, currentlySwiped.ContentView) ||
							swipeBehaviorListener.CanSwipe(currentlySwiped.Position, SwipeDirection.Right, currentlySwiped.ContentView))
						{
							velocityTracker = VelocityTracker.Obtain();
							velocityTracker.AddMovement(motionEvent);
						}
						else
						{
							currentlySwiped.SwipeContainer = null;
						}
					}
					return false;

				case MotionEventActions.Cancel:
					if (velocityTracker != null)
					{
						// Cancel restores the row's state from before the gesture, then releases
						// the tracker.
						if (currentlySwiped.ContentView != null && swiping)
						{
							if (currentlySwiped.SwipeContainer.Opened)
							{
								SlideOpen(currentlySwiped);
							}
							else
							{
								SlideClosed(currentlySwiped);
							}
						}
						velocityTracker.Recycle();
						velocityTracker = null;
						downX = 0;
						downY = 0;
						swiping = false;
					}
					break;

				case MotionEventActions.Up:
					if (velocityTracker != null)
					{
						float deltaX = motionEvent.RawX - downX;
						velocityTracker.AddMovement(motionEvent);
						velocityTracker.ComputeCurrentVelocity(1000);
						float velocityX = velocityTracker.XVelocity;
						float absVelocityX = Math.Abs(velocityX);
						float absVelocityY = Math.Abs(velocityTracker.YVelocity);
						bool dismiss = false;
						if (IsValidSwipe(deltaX, currentlySwiped.Position, currentlySwiped.ContentView))
						{
							// Toggle thresholds match the list listener: over NormalSwipeFraction
							// of OpenedWidth, so 0.5 of 240 is 120 pixels, or a horizontal fling
							// in the drag's direction; here no -1 position check applies.
							if (Math.Abs(deltaX) > currentlySwiped.SwipeContainer.OpenedWidth * NormalSwipeFraction && swiping)
							{
								dismiss = true;
							}
							else if (minFlingVelocity <= absVelocityX && absVelocityX <= maxFlingVelocity && absVelocityY < absVelocityX && swiping)
							{
								dismiss = (velocityX < 0) == (deltaX < 0);
							}
							if (dismiss)
							{
								if (currentlySwiped.SwipeContainer.Opened)
								{
									SlideClosed(currentlySwiped);
								}
								else
								{
									SlideOpen(currentlySwiped);
								}
							}
							else
							{
								// Without a toggle the row settles back into its open or closed
								// state.
								if (currentlySwiped.SwipeContainer.Opened)
								{
									SlideOpen(currentlySwiped);
								}
								else
								{
									SlideClosed(currentlySwiped);
								}
							}
						}
						velocityTracker.Recycle();
						velocityTracker = null;
						downX = 0;
						downY = 0;
						swiping = false;
					}
					break;

				case MotionEventActions.Move:
					if (velocityTracker != null)
					{
						velocityTracker.AddMovement(motionEvent);
						float deltaX = motionEvent.RawX - downX;
						float deltaY = motionEvent.RawY - downY;

						var swipeable = IsValidSwipe(deltaX, currentlySwiped.Position, currentlySwiped.ContentView);

						// With slop 8, a move of deltaX 12 and deltaY 5 starts the swipe, since 5
						// is under 6.
						if (!swiping && Math.Abs(deltaX) > slop && Math.Abs(deltaY) < Math.Abs(deltaX) / 2)
						{
							if (!swipeable)
							{
								// Here the container blocks parent interception and the cancel
								// goes to the touched view; swiping stays false, so later moves
								// test again.
								currentlySwiped.SwipeContainer.RequestDisallowInterceptTouchEvent(true);

								// Cancel ListView's touch (un-highlighting the item)
								SendCancelTouchEvent(view, motionEvent);

								break;
							}
							swiping = true;
							// The signed slop is subtracted from later translations so the content
							// starts moving from zero.
							swipingSlop = (deltaX > 0 ? slop : -slop);
							currentlySwiped.SwipeContainer.RequestDisallowInterceptTouchEvent(true);

							// Cancel ListView's touch (un-highlighting the item)
							SendCancelTouchEvent(currentlySwiped.ContentView, motionEvent);
						}
						if (swiping)
						{
							if (!currentlySwiped.SwipeContainer.Opened)
							{
								currentlySwiped.SwipeContainer.CurrentBackground = swipeable.Background;
							}

							if (swipeable)
							{
								currentlySwiped.SwipeContainer.ShowBackground(currentlySwiped.Direction, currentlySwiped.BackgroundIndex);
								// Open rows translate from Direction times OpenedWidth plus the
								// drag; a disallowed drag pins the content at its resting place.
								currentlySwiped.ContentView.TranslationX = currentlySwiped.SwipeContainer.Opened ? (int)currentlySwiped.Direction * currentlySwiped.SwipeContainer.OpenedWidth + deltaX - swipingSlop : deltaX - swipingSlop;
							}
							else
							{
								currentlySwiped.SwipeContainer.ShowBackground(currentlySwiped.Direction, currentlySwiped.BackgroundIndex);
								currentlySwiped.ContentView.TranslationX = currentlySwiped.SwipeContainer.Opened ? (int)currentlySwiped.Direction * (currentlySwiped.SwipeContainer.OpenedWidth) : 0;
							}
							// Returning true consumes the move, so the touched view's own handling
							// does not run during the swipe.
							return true;
						}
					}
					break;

				default:
					break;
			}
			return false;
		}
	}
}
