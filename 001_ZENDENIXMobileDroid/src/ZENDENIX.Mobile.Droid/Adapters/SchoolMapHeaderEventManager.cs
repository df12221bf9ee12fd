/*
 * Lets the school map header overlay show only when a school map plugin with data is attached and
 * results are not displayed as a list.
 */
using Android.Content;
using Android.Text.Method;
using ZENDENIX.Mobile.Droid.Fragments;
using ZENDENIX.Mobile.Shared.Sdk;

namespace ZENDENIX.Mobile.Droid.Adapters
{
    public class SchoolMapHeaderEventManager : MapHeaderEventManagerBase
    {
        public override bool CanShowOverlay()
        {
            var plugin = this.bundle?.Plugin as SchoolMapPlugin;
            return plugin != null && plugin.Data != null && plugin.Data.SearchResultsView != CompositeFragmentType.List;
        }
    }
}
