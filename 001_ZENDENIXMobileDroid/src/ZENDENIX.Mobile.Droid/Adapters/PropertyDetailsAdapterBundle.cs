using Android.Views;
using Android.Widget;
using ZENDENIX.Mobile.Droid.Fragments;

namespace ZENDENIX.Mobile.Droid.Adapters
{
    /// <summary>
    /// What every property-details section builder works on: the property's data and the views of the details list
    /// </summary>
    public class PropertyDetailsAdapterBundle
    {
        public PropertyDetailsAdapterBundle(PropertyDetailsFragmentBundle data)
        {
            Data = data;
        }

        public PropertyDetailsFragmentBundle Data { get; private set; }

        /// <summary>
        /// Null when built through the header-only constructor; HeaderView is the only view always
        /// set.
        /// </summary>
        public ExpandableListView ListView { get; set; }

        public View HeaderView { get; set; }

        public View FooterView { get; set; }
    }
}
