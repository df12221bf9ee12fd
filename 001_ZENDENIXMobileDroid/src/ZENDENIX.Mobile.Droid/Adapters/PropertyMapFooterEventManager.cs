/*
 * Footer events for the property map. AttachEvents stores the adapter bundle before it checks for
 * a null layout. The overlay may show only when plugin data exists and results are not in list
 * view.
 */
using Android.Views;
using Android.Widget;
using ZENDENIX.Mobile.Shared;
using ZENDENIX.Mobile.Shared.Sdk;
using Object = Java.Lang.Object;

namespace ZENDENIX.Mobile.Droid.Adapters
{
    public class PropertyMapFooterEventManager : MapFooterEventManagerBase
    {
        public void AttachEvents(View layoutView, MapAdapter adapter, bool hideLegend = false)
        {
            // Set before the null-layout return, so CanShowOverlay can still read the plugin.
            bundle = adapter.Bundle;

            if (layoutView == null)
                return;
            base.AttachEvents(layoutView, adapter, hideLegend);
        }

        public override bool CanShowOverlay()
        {
            if (bundle == null || bundle.Plugin == null)
            {
                return false;
            }

            var data = (bundle.Plugin as PropertyMapPlugin).Data;

            return data != null && data.SearchResultsView != Fragments.CompositeFragmentType.List;
        }
    }
}
