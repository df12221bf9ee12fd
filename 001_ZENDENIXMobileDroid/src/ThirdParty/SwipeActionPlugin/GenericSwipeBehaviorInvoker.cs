/*
 * Adapts a SwipeBehaviorInvokerArgs bag of delegates to ISwipeBehaviorListener, so callers can
 * supply lambdas instead of implementing the interface. The args object is kept by reference, so
 * delegates reassigned on it later take effect on the next call.
 */
using System;
using Android.Views;

namespace ZENDENIX.Mobile.Droid
{
	public class GenericSwipeBehaviorInvoker : ISwipeBehaviorListener
	{
		readonly SwipeBehaviorInvokerArgs args;

		public GenericSwipeBehaviorInvoker(SwipeBehaviorInvokerArgs args)
		{
			if (args == null)
			{
				throw new ArgumentNullException(nameof(args));
			}
			this.args = args;
			// An always-false CanSwipe is written back onto the caller's own args object, so a
			// missing delegate means no row can be swiped.
			if (args.CanSwipe == null)
			{
				args.CanSwipe = (position, direction, view) => { return false; };
			}
		}

		public SwipeabilityResult CanSwipe(int position, SwipeDirection direction, View view)
		{
			if (args.CanSwipe == null)
			{
				return false;
			}
			return args.CanSwipe(position, direction, view);
		}

		public void OnSwipeComplete(SwipeContainerView view, IndexedBackground indexedBackground, int position, SwipeCompleteState state)
		{
			if (args.OnSwipeComplete != null)
			{
				args.OnSwipeComplete(view, indexedBackground, position, state);
			}
		}

		public void OnSwipeMenuItemClick(SwipeMenuView view, IndexedBackground indexedBackground, int menuIndex, int rowPosition)
		{
			if (args.OnSwipeMenuItemClick != null)
			{
				args.OnSwipeMenuItemClick(view, indexedBackground, menuIndex, rowPosition);
			}
		}
	}
}
