/*
 * A swipe check outcome that converts implicitly to and from bool. A bool becomes a result with a
 * Neutral background at index 0, and a result reads as its Swipeable flag.
 */
namespace ZENDENIX.Mobile.Droid
{
    public struct SwipeabilityResult
    {
        public bool Swipeable { get; set; }
        public static SwipeabilityResult False => false;
        public IndexedBackground Background { get; set; }

        public static implicit operator bool (SwipeabilityResult result)
        {
            return result.Swipeable;
        }

        public static implicit operator SwipeabilityResult(bool result)
        {
            return new SwipeabilityResult()
            {
                Swipeable = result,
                Background = new IndexedBackground(SwipeDirection.Neutral, 0)
            };
        }
    }
}
