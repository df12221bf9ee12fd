/*
 * Drives swipe-to-reveal gestures for the rows of a whole ListView from one touch listener set on
 * the list. A down hit-tests the list's children for the SwipeContainerView under the finger and
 * starts a VelocityTracker only if that row can swipe either way. Moves translate the row's
 * content once the drag is clearly horizontal, and up or cancel decides whether the row ends open
 * or closed before releasing the tracker. Gesture state lives in base class fields, and the nested
 * scroll listener pauses swiping while the list scrolls.
 */
using System;
using Android.Views;
using Android.Widget;
using ZENDENIX.Mobile.Shared;

namespace ZENDENIX.Mobile.Droid
{
	public class SwipeActionListViewTouchListener : SwipeActionTouchListenerBase
	{
		ListView listView;
		protected bool paused;

		public bool Enabled
		{
			get { return !paused; }
			set { paused = !value; }
		}

		public SwipeActionListViewTouchListener(ListView listView, ISwipeBehaviorListener swipeBehaviorListener) : base (listView.Context, swipeBehaviorListener)
		{
			if (listView == null)
			{
				throw new ArgumentNullException(nameof(listView));
			}
			this.listView = listView;
		}

		/// <summary>
		/// The drag's sign picks the direction to ask about. On a closed row, a drag of zero or
		/// less asks Left and a positive drag asks Right; on an open row the mapping flips, so +30
		/// asks Left. Views outside a SwipeContainerView get the base answer, not swipeable.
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
					return TouchDown(motionEvent);

				case MotionEventActions.Cancel:
					TouchCancel();
					break;

				case MotionEventActions.Up:
					TouchUp(motionEvent);
					break;

				case MotionEventActions.Move:
					return TouchMove(motionEvent);

				default:
					break;
			}
			return false;
		}

		private bool TouchDown(MotionEvent motionEvent)
		{
			if (paused)
			{
				return false;
			}

			Android.Graphics.Rect rect = new Android.Graphics.Rect();
			int headerViewsCount = listView.HeaderViewsCount;
			int childCount = listView.ChildCount;
			int[] listViewCoords = new int[2];
			listView.GetLocationOnScreen(listViewCoords);
			// Raw screen coordinates become list coordinates, which is the space GetHitRect
			// reports each child in.
			int x = (int)motionEvent.RawX - listViewCoords[0];
			int y = (int)motionEvent.RawY - listViewCoords[1];
			View view;
			for (int i = 0; i < childCount; i++)
			{
				view = listView.GetChildAt(i);
				view.GetHitRect(rect);
				if (rect.Contains(x, y))
				{
					var v = view as SwipeContainerView;
					if (v == null)
					{
						currentlySwiped = null;
						return false;
					}
					if (currentlySwiped != null)
					{
						// Touching a different row slides the previously tracked one closed and
						// starts fresh data; touching the same row keeps its data.
						if (currentlySwiped.ContentView != v.ContentView)
						{
							SlideClosed(currentlySwiped);
							currentlySwiped = new SwipeBehaviorData();
						}

					}
					else
					{
						currentlySwiped = new SwipeBehaviorData();
					}
					currentlySwiped.SwipeContainer = v;
					break;
				}
			}
			if (currentlySwiped != null && currentlySwiped.ContentView != null)
			{
				downX = motionEvent.RawX;
				downY = motionEvent.RawY;
				// GetPositionForView counts header views, so they are subtracted; with 2 headers,
				// flat position 4 becomes row 2.
				currentlySwiped.SwipeContainer.Position = listView.GetPositionForView(currentlySwiped.ContentView) - headerViewsCount;

				if (swipeBehaviorListener.CanSwipe(currentlySwiped.Position, SwipeDirection.Left, currentlySwiped.ContentView) ||
					swipeBehaviorListener.CanSwipe(currentlySwiped.Position, SwipeDirection.Right, currentlySwiped.ContentView))
				{
					velocityTracker = VelocityTracker.Obtain();
					velocityTracker.AddMovement(motionEvent);
				}
				else
				{
					// No tracker is started, so move, up and cancel return early; clearing the
					// container also empties ContentView.
					currentlySwiped.SwipeContainer = null;
				}
			}
			return false;
		}

		private void TouchCancel()
		{
			if (velocityTracker == null)
			{
				return;
			}

			// A cancelled drag puts the row back as it was: an open row slides open again and a
			// closed one closes.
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

		private void TouchUp(MotionEvent motionEvent)
		{
			if (velocityTracker == null)
			{
				//Don't do anything.
				return;
			}

			float deltaX = motionEvent.RawX - downX;
			velocityTracker.AddMovement(motionEvent);
			velocityTracker.ComputeCurrentVelocity(1000);
			float velocityX = velocityTracker.XVelocity;
			float absVelocityX = Math.Abs(velocityX);
			float absVelocityY = Math.Abs(velocityTracker.YVelocity);
			bool dismiss = false;

			if (IsValidSwipe(deltaX, currentlySwiped.Position, currentlySwiped.ContentView))
			{
				// A drag past the fraction of the opened width toggles the row; with OpenedWidth
				// 300 and fraction 0.5 it must exceed 150 pixels.
				if (Math.Abs(deltaX) > currentlySwiped.SwipeContainer.OpenedWidth * NormalSwipeFraction && swiping)
				{
					dismiss = true;
				}
				else if (minFlingVelocity <= absVelocityX && absVelocityX <= maxFlingVelocity && absVelocityY < absVelocityX && swiping)
				{
					// A shorter drag toggles as a fling when its horizontal speed is within the
					// limits, beats vertical speed and points the same way as the drag.
					dismiss = (velocityX < 0) == (deltaX < 0);
				}
				// A toggle flips open and closed; a row at position -1 never toggles.
				if (dismiss && currentlySwiped.Position != -1)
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

		private bool TouchMove(MotionEvent motionEvent)
		{
			if (velocityTracker == null || paused || !velocityTracker.Handle.IsValid() ||
				!motionEvent.Handle.IsValid())
			{
				return false;
			}
			velocityTracker.AddMovement(motionEvent);
			float deltaX = motionEvent.RawX - downX;
			float deltaY = motionEvent.RawY - downY;

			var swipeable = IsValidSwipe(deltaX, currentlySwiped.Position, currentlySwiped.ContentView);

			// A swipe starts once horizontal travel passes the slop and vertical travel is under
			// half of it: with slop 16 and deltaX 20, deltaY 9 starts it but 11 does not.
			if (!swiping && Math.Abs(deltaX) > slop && Math.Abs(deltaY) < Math.Abs(deltaX) / 2)
			{
				if (!swipeable)
				{
					// The list is still kept from intercepting and its press is cancelled, but
					// swiping stays false, so later moves test again.
					listView.RequestDisallowInterceptTouchEvent(true);

					// Cancel ListView's touch (un-highlighting the item)
					SendCancelTouchEvent(listView, motionEvent);

					return false;
				}
				swiping = true;
				// Keeping the slop with the drag's sign lets translation start at zero instead of
				// jumping; deltaX 20 with slop 16 moves the content by 4.
				swipingSlop = (deltaX > 0 ? slop : -slop);
				listView.RequestDisallowInterceptTouchEvent(true);

				// Cancel ListView's touch (un-highlighting the item)
				SendCancelTouchEvent(listView, motionEvent);
			}
			if (swiping)
			{
				// Only a closed row takes the background from the latest check; an open row keeps
				// the one it opened with.
				if (!currentlySwiped.SwipeContainer.Opened)
				{
					currentlySwiped.SwipeContainer.CurrentBackground = swipeable.Background;
				}

				if (swipeable)
				{
					currentlySwiped.SwipeContainer.ShowBackground(currentlySwiped.Direction, currentlySwiped.BackgroundIndex);
					// An open row moves from its open offset, Direction times OpenedWidth, so the
					// drag continues from where the content rests.
					currentlySwiped.ContentView.TranslationX = currentlySwiped.SwipeContainer.Opened ? (int)currentlySwiped.Direction * currentlySwiped.SwipeContainer.OpenedWidth + deltaX - swipingSlop : deltaX - swipingSlop;
				}
				else
				{
					currentlySwiped.SwipeContainer.ShowBackground(currentlySwiped.Direction, currentlySwiped.BackgroundIndex);
					currentlySwiped.ContentView.TranslationX = currentlySwiped.SwipeContainer.Opened ? (int)currentlySwiped.Direction * (currentlySwiped.SwipeContainer.OpenedWidth) : 0;
				}
				
				return true;
			}
			return false;
		}

		public Android.Widget.AbsListView.IOnScrollListener CreateScrollListener()
		{
			return new ListViewScrollMitigationListener(this);
		}

		class ListViewScrollMitigationListener : Java.Lang.Object, AbsListView.IOnScrollListener
		{
			private readonly SwipeActionListViewTouchListener touchListener;
			public ListViewScrollMitigationListener(SwipeActionListViewTouchListener touchListener)
			{
				this.touchListener = touchListener;
			}

			public void OnScroll(AbsListView view, int firstVisibleItem, int visibleItemCount, int totalItemCount)
			{
			}

			public void OnScrollStateChanged(AbsListView view, ScrollState scrollState)
			{
				// Swiping is turned off while the user drags the list to scroll, and the tracked
				// row is slid closed; any other scroll state turns swiping back on.
				touchListener.Enabled = scrollState != ScrollState.TouchScroll;
				if (!touchListener.Enabled)
					touchListener.SlideClosedCurrent();
			}
		}
	}
}
