/*
 * Holds the gesture state and thresholds shared by the swipe touch listeners, plus the steps that
 * finish a swipe. Subclasses record the down point, tracker and swiping flag in these fields, then
 * call SlideOpen or SlideClosed, which move the container and report the outcome to the behavior
 * listener through OnSwipeComplete.
 */
using System;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Java.Lang;

namespace ZENDENIX.Mobile.Droid
{
	public class SwipeActionTouchListenerBase : Java.Lang.Object, View.IOnTouchListener
	{
		protected int slop;
		protected int minFlingVelocity;
		protected int maxFlingVelocity;
        protected ISwipeBehaviorListener swipeBehaviorListener;
		protected float downX;
		protected float downY;
		protected bool swiping;
		protected int swipingSlop;
		protected VelocityTracker velocityTracker;
		protected SwipeBehaviorData currentlySwiped;
		public float NormalSwipeFraction { get; set; }

        public SwipeActionTouchListenerBase(Context context, ISwipeBehaviorListener swipeBehaviorListener)
		{
			if (swipeBehaviorListener == null)
			{
				throw new ArgumentNullException(nameof(swipeBehaviorListener));
			}

			var vc = ViewConfiguration.Get(context);
			slop = vc.ScaledTouchSlop;
			// Fling limits are in pixels per second; the minimum is sixteen times the system
			// value, so only fast flicks count as flings.
			minFlingVelocity = vc.ScaledMinimumFlingVelocity * 16;
			maxFlingVelocity = vc.ScaledMaximumFlingVelocity;
            this.swipeBehaviorListener = swipeBehaviorListener;
            // A drag must pass this share of the row's opened width to toggle it; 0.5 means half.
            NormalSwipeFraction = 0.5f;
		}

		public virtual bool OnTouch(View view, MotionEvent motionEvent)
		{
			return false;
		}

		protected void SendCancelTouchEvent(View view, MotionEvent motionEvent)
		{
			//Cancel the touch event for the view from which the swipe originated.
			var cancelEvent = MotionEvent.Obtain(motionEvent);
			// The copy keeps the original pointer index in the action bits from bit 8 upward, next
			// to the Cancel action.
			cancelEvent.Action = MotionEventActions.Cancel | (MotionEventActions)(motionEvent.ActionIndex << 8);
			view.OnTouchEvent(cancelEvent);
			cancelEvent.Recycle();
		}

		protected virtual SwipeabilityResult IsValidSwipe(float deltaX, int swipePosition, View view)
		{
			return false;
		}

		protected void SlideOpen(SwipeBehaviorData swipeData)
		{
			// A null container, as left after a down on a row that cannot swipe, makes the slide
			// and its callback a no-op.
			if (swipeData.SwipeContainer == null)
			{
				return;
			}
			swipeData.SwipeContainer.SlideOpen(swipeData.Direction, swipeData.BackgroundIndex);
			OnSwipeComplete(swipeData, SwipeCompleteState.Open);
		}

		protected void SlideClosed(SwipeBehaviorData swipeData)
		{
			if (swipeData.SwipeContainer == null)
			{
				return;
			}
			swipeData.SwipeContainer.Reset();
			OnSwipeComplete(swipeData, SwipeCompleteState.Closed);
		}

		protected void SlideClosedCurrent()
		{
			var closed = currentlySwiped;
			if (closed != null)
				SlideClosed(closed);
		}

		protected void OnSwipeComplete(SwipeBehaviorData swipeData, SwipeCompleteState state)
		{
			if (swipeBehaviorListener != null)
			{
				swipeBehaviorListener.OnSwipeComplete(swipeData.SwipeContainer, swipeData.Background, swipeData.Position, state);
			}
		}

		protected class SwipeBehaviorData : System.IComparable<SwipeBehaviorData>
		{
			/// <summary>
			/// Every property reads through the current container, returning 0, null or Neutral
			/// when none is set.
			/// </summary>
			public int Position
			{
				get
				{
					if (SwipeContainer == null)
					{
						return default(int);
					}
					return SwipeContainer.Position;
				}
			}

			public View ContentView
			{
				get
				{
					if (SwipeContainer == null)
					{
						return default(View);
					}
					return SwipeContainer.ContentView;
				}
			}

			public IndexedBackground Background
			{
				get
				{
					if (SwipeContainer == null)
					{
						return default(IndexedBackground);
					}
					return SwipeContainer.CurrentBackground;
				}
			}

			public SwipeDirection Direction
			{
				get
				{
					if (SwipeContainer == null)
					{
						return SwipeDirection.Neutral;
					}
					// Direction and BackgroundIndex read CurrentBackground directly, so the
					// container must have a current background before they are used.
					return SwipeContainer.CurrentBackground.Direction;
				}
			}

			public int BackgroundIndex
			{
				get
				{
					if (SwipeContainer == null)
					{
						return default(int);
					}
					return SwipeContainer.CurrentBackground.Index;
				}
			}

			public SwipeContainerView SwipeContainer { get; set; }

			public int CompareTo(SwipeBehaviorData other)
			{
				// Sorts by descending position: this 2 and other 5 give 3, placing this after
				// other.
				return other.Position - Position;
			}
		}
	}
}
