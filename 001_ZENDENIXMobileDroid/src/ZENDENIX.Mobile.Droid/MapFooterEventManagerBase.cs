/*
 * Handles the map footer. AttachEvents stores the layout and adapter, copies the adapter's bundle
 * into the shared field of the base class, and wires the settings button to open the map settings
 * screen on top of the current one. How the overlay is shown or hidden depends on the device:
 * tablets fade the legend view through the base class, and phones switch the bottomOverlay view's
 * visibility directly, without animation. The settings button does nothing until AttachEvents has
 * run; ShowOverlay and HideOverlay take their own layout view.
 */
using Android.Graphics;
using Android.Views;
using Android.Widget;
using ZENDENIX.Mobile.Droid.Activities;
using ZENDENIX.Mobile.Droid.Fragments;
using ZENDENIX.Mobile.Shared;
using ZENDENIX.Mobile.Droid.Adapters;
using Android.Views.Animations;

namespace ZENDENIX.Mobile.Droid
{
    //Base class for showing an overlay on the the Map page
	public class MapFooterEventManagerBase : MapOverlayEventManagerBase
	{
		protected View layoutView;
		protected MapAdapter adapter;

        public MapFooterEventManagerBase()
		{
			// Trace logging from the base class is off for footer managers.
			enableLogging = false;
		}

		public virtual void AttachEvents(View layoutView, MapAdapter adapter, bool hideLegend = false)
		{
			this.layoutView = layoutView;
			this.adapter = adapter;
			this.bundle = adapter.Bundle;
			AttachSettingsEvents(hideLegend);
		}

		private void AttachSettingsEvents(bool hideLegend)
		{
			// With no layout, the settings button is left unwired.
			if (layoutView == null)
			{
				return;
			}
			var settingsButton = layoutView.FindViewById<CachedImageView>(Resource.Id.settingsButton);
			settingsButton.Clickable = true;
			settingsButton.Alpha = 1f;
			settingsButton.Click += delegate
			{
				var context = NavigationContext.Default();
				// The settings screen is told whether to hide the legend and, on tablets, to open
				// on the right.
				context.Data.PutObject<MapSettingsFragmentBundle>(Bundles.Keys.Constants.FragmentBundle,
					                                              new MapSettingsFragmentBundle
					                                              {
								                                          HideLegend = hideLegend,
						                                                  ShowOnRight = ScreenHelper.IsTablet
					                                              });
				// The settings fragment is added over the current screen instead of replacing it.
				context.AddInsteadOfReplace = true;
				NavigationHelper.Redirect<MapSettingsFragment>(context);
			};
		}

      public override void ShowOverlay(View layoutView, bool animate)
        {
            // Only showing is gated by CanShowOverlay; hiding always goes ahead.
            if (!CanShowOverlay())
            {
                return;
            }

	        if (ScreenHelper.IsTablet)
	        {
		        var overlay = layoutView.FindViewById<View>(Resource.Id.legend);
                // If the layout has no legend view, the whole layout is faded in instead.
                base.ShowOverlay(overlay ?? layoutView, animate);
	        }
	        else
	        {
				var bottomOverlay = layoutView.FindViewById<ViewGroup>(Resource.Id.bottomOverlay);
				bottomOverlay.Visibility = ViewStates.Visible;
			}
        }

        public override void HideOverlay(View layoutView, bool animate)
        {
			if (ScreenHelper.IsTablet)
			{
				var overlay = layoutView.FindViewById<View>(Resource.Id.legend);
		        // There is no fallback here, so a layout without a legend leaves hiding to the
		        // base class's null check.
		        base.HideOverlay(overlay, animate);
			}
			else
			{
				var bottomOverlay = layoutView.FindViewById<ViewGroup>(Resource.Id.bottomOverlay);
				bottomOverlay.Visibility = ViewStates.Invisible;
			}
        }
	}

}
