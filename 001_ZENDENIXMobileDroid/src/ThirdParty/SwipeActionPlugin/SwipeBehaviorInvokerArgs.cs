/*
 * Delegates used by GenericSwipeBehaviorInvoker; null ones do nothing, and a null CanSwipe forbids
 * swiping.
 */
namespace ZENDENIX.Mobile.Droid
{
    public class SwipeBehaviorInvokerArgs
    {
        public SwipableDelegate CanSwipe { get; set; }
        public SwipeCompleteDelegate OnSwipeComplete { get; set; }
        public SwipeMenuItemClickDelegate OnSwipeMenuItemClick { get; set; }
    }
}
