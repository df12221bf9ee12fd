/*
 * Builds the prior sales section: a pager of sales records and a toggle that switches between
 * public records and MLS listing records. Create inflates the layout, fills the pager adapter from
 * the active list, sets the toggle from the current source type and wires its change handler.
 * Toggling writes the new source type back to the shared PriorSalesList and hands the adapter the
 * list that is now active. Destroy releases the pager adapter and the view kept in fields.
 */
using System.Linq;
using Android.Views;
using Android.Widget;
using AndroidX.ViewPager.Widget;
using ZENDENIX.Mobile.Droid.Fragments;
using ZENDENIX.Mobile.Shared;

namespace ZENDENIX.Mobile.Droid.Adapters
{
    public class PriorSalesTransactionsBuilder
    {
        /// <summary>
        /// Kept only so Destroy can release them.
        /// </summary>
        private View view;
        private ViewPager viewPager;

        public View Create(PropertyDetailsAdapterBundle bundle)
        {
            PriorSalesList priorSalesList = bundle.Data.PriorSalesTransactions;
            var layoutInflater = (LayoutInflater)ApplicationContext.Activity.GetSystemService(Android.Content.Context.LayoutInflaterService);
            view = layoutInflater.Inflate(Resource.Layout.include_prior_sales, null);

            bool hasMlsData = priorSalesList.MlsRecords.Any();
            bool hasPublicData = priorSalesList.PublicRecords.Any();
            // The toggle is useful only when both sources have records. With only MLS records, for
            // example, it is hidden and a fixed "Listing" label shows instead.
            bool hideSwitch = !hasMlsData || !hasPublicData;

            var viewPager = view.FindViewById<ViewPager>(Resource.Id.pager);
            viewPager.Adapter = new PropertyDetailsPagerAdapter(
                view,
                priorSalesList.ActiveFacetedList.ToLists(),
                 KeyValueBuilder.GetVisibleColumns(PropertyDetailsEnums.Section.PriorSalesTransactions));
            this.viewPager = viewPager;

            var priorSalesSwitch = view.FindViewById<CustomToggleSwitch>(Resource.Id.prior_sales_switch);
            priorSalesSwitch.Checked = priorSalesList.SalesTransactionsDataSourceType == PropertyDetailsEnums.SalesTransactionsDataSourceType.PublicRecord;
            SetupEvents(priorSalesList, priorSalesSwitch, viewPager);

            if (hideSwitch)
            {
                priorSalesSwitch.Visibility = ViewStates.Gone;
                view.FindViewById<TextView>(Resource.Id.solo).Text = hasMlsData ? "Listing" : "Public";
                view.FindViewById<TextView>(Resource.Id.solo).Visibility = ViewStates.Visible;
            }

            return view;
        }

        private void SetupEvents(PriorSalesList priorSalesList, CustomToggleSwitch priorSalesSwitch, ViewPager priorSalesViewPager)
        {
            priorSalesSwitch.CheckedChange += (sender, value) =>
            {
                // Checked means public records. The existing adapter is updated in place rather
                // than replaced.
                priorSalesList.SalesTransactionsDataSourceType = value ?
                    PropertyDetailsEnums.SalesTransactionsDataSourceType.PublicRecord :
                    PropertyDetailsEnums.SalesTransactionsDataSourceType.MlsRecord;
                
                ((PropertyDetailsPagerAdapter)priorSalesViewPager.Adapter).Update(priorSalesList.ActiveFacetedList.ToLists());

                if (priorSalesList.ActiveFacetedList.Count == 0)
                {
                    ApplicationContext.Activity.NotificationDialogBuilder().Warning($"There are no {(value ? "Listing" : "Public")} records available");
                }
            };
        }

        public void Destroy()
        {
            // Disposal is skipped unless both the pager and its adapter still have valid native
            // handles.
            if (viewPager != null && viewPager.Handle.IsValid() && viewPager.Adapter != null && viewPager.Adapter.Handle.IsValid())
            {
                viewPager.Adapter.Dispose();
            }

            if (view != null)
            {
                view.Dispose();
                // Clearing the field makes a second Destroy call leave the view alone.
                view = null;
            }
        }
    }
}
