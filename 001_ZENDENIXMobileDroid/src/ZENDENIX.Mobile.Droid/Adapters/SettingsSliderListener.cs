namespace ZENDENIX.Mobile.Droid.Adapters
{
	using Android.Views;

	/// <summary>
	/// Keeps the drawer or scroll view around a settings slider from taking over the touch while the slider is dragged.
	/// </summary>
	public class SettingsSliderListener : Java.Lang.Object, View.IOnTouchListener
	{
		/// <summary>
		/// Returning false leaves the event unconsumed, so the slider still receives and handles
		/// the drag itself.
		/// </summary>
		public bool OnTouch(View v, MotionEvent e)
		{
			switch (e.ActionMasked)
			{
				case MotionEventActions.Down:
					v.Parent?.RequestDisallowInterceptTouchEvent(true);
					break;

				case MotionEventActions.Up:
				case MotionEventActions.Cancel:
					// Interception is handed back on both Up and Cancel. Otherwise the parent
					// could not scroll after the gesture ends.
					v.Parent?.RequestDisallowInterceptTouchEvent(false);
					break;
			}

			return false;
		}
	}
}
