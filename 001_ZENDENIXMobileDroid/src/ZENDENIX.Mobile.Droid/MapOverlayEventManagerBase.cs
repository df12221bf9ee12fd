/*
 * Shows and hides a map overlay view, with an optional fade, and makes its buttons clickable only
 * while it is shown. A single animation field tracks the latest fade. Each show or hide first
 * cancels and disposes that animation if it is still running, so the new change is not undone by
 * an old fade. Showing runs on the calling thread, while hiding is posted to the UI thread through
 * the current activity. Nested view groups are walked recursively to switch clickability on Button
 * and CachedImageView children.
 */
using Android.Views;
using Android.Widget;
using ZENDENIX.Mobile.Droid.Activities;
using ZENDENIX.Mobile.Shared;
using ZENDENIX.Mobile.Droid.Adapters;
using Android.Views.Animations;

namespace ZENDENIX.Mobile.Droid
{
    //Base class for showing an overlay on the the Map page
	public class MapOverlayEventManagerBase
	{
		private Animation animation;
		protected bool enableLogging;
		protected MapAdapterBundle bundle;

        public virtual void ShowOverlay(View overlay, bool animate)
        {
		    if (overlay == null) { return; }

			// A fade cut short mid-run resets the overlay to Gone, so the visibility check below
			// starts the fade-in from hidden.
			if (Cancel())
			{
				overlay.Visibility = ViewStates.Gone;
			}

			if (overlay is ViewGroup)
			{
				UpdateButtons(overlay as ViewGroup, true);
			}
			else
			{
				overlay.Clickable = true;
			}

            // An overlay that is already visible is only made clickable again and is not faded a
            // second time.
            if (!IsVisible(overlay))
            {
                if (!animate)
                {
                    overlay.ClearAnimation();
                    overlay.Visibility = ViewStates.Visible;
                    return;
                }

                animation = AnimationHelper.FadeInVisible(overlay);
            }
        }

		public virtual void HideOverlay(View overlay, bool animate)
		{
			ApplicationContext.Activity.RunOnUi(() =>
			{
				if (overlay == null) { return; }

				// A fade cut short here keeps its current visibility, and IsVisible decides
				// whether a fade-out is needed.
				Cancel();

				if (overlay is ViewGroup)
				{
					UpdateButtons(overlay as ViewGroup, false);
				}
				else
				{
					overlay.Clickable = false;
				}

				if (IsVisible(overlay))
				{
					if (!animate)
					{
						overlay.ClearAnimation();
						overlay.Visibility = ViewStates.Gone;
						return;
					}

					animation = AnimationHelper.FadeOutGone(overlay);
				}
			});
		}

        /// <summary>
        /// Subclasses override this to block showing.
        /// </summary>
        public virtual bool CanShowOverlay()
        {
            return true;
        }

		protected bool IsVisible(View overlay)
		{
		    return overlay != null && overlay.Visibility == ViewStates.Visible;
		}

		private void UpdateButtons(ViewGroup overlay, bool enabled)
		{
			for (var x = 0; x < overlay.ChildCount; x++)
			{
				var child = overlay.GetChildAt(x);
				if (child is ViewGroup)
				{
					UpdateButtons(child as ViewGroup, enabled);
				}
				else if (child is Button)
				{
					(child as Button).Clickable = enabled;
				}
				else if (child is CachedImageView)
				{
					(child as CachedImageView).Clickable = enabled;
				}
			}
		}

		private bool Cancel()
		{
			// The handle check skips animations whose native object is already gone, so an
			// animation disposed by an earlier call is never cancelled twice.
			if (animation != null
				&& animation.Handle.IsValid()
				&& !animation.HasEnded)
			{
				animation.Cancel();

				//Fixes invalid id when increasing the amount of fading annotations

				animation.Dispose();
				return true;
			}
			return false;
		}

	    private void Log(string message)
	    {
	        // Messages are written at Trace level only while enableLogging is set; the footer
	        // subclass turns it off.
	        if (enableLogging)
	        {
	            ServiceLocator.Get<ILoggingService>().Log(CommonEnums.LogLevel.Trace, message);
	        }
	    }
	}
}
