/*
 * Builds the price change history table. For each PriceChangeHistory entry, in list order, it
 * inflates a row with the date, description, list price and percent change, and adds a divider
 * between rows. The history list must be non-null; an empty one leaves the table body empty.
 */
using System.Linq;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using ZENDENIX.Mobile.Droid.Fragments;
using ZENDENIX.Mobile.Shared;
using ZENDENIX.Mobile.Shared.Sdk;

namespace ZENDENIX.Mobile.Droid.Adapters
{
    public static class PriceChangeHistoryBuilder
    {
        public static View Create(PropertyDetailsAdapterBundle bundle)
        {
            PropertyDetailsFragmentBundle data = bundle.Data;
            System.Collections.Generic.List<ListingPriceChangesViewModel> history = data.FullDetails.PriceChangeHistory;
            LayoutInflater layoutInflater = (LayoutInflater)ApplicationContext.Activity.GetSystemService(Context.LayoutInflaterService);
            View view = layoutInflater.Inflate(Resource.Layout.fragment_property_details_pricing, null);
            TableLayout priceTable = view.FindViewById<TableLayout>(Resource.Id.table_pricing_body);

            history.ForEach(h =>
            {
                View item = layoutInflater.Inflate(Resource.Layout.fragment_property_details_pricing_item, null);
                item.FindViewById<TextView>(Resource.Id.text_date).Text = h.ChangeDate.ToShortDateString();
                TextView changeDescription = item.FindViewById<TextView>(Resource.Id.text_description);
                changeDescription.Text = h.ChangeDescription;
                // Empty descriptions are hidden on phones. Tablets always keep the description
                // view visible.
                changeDescription.Visibility = !string.IsNullOrEmpty(h.ChangeDescription) || ScreenHelper.IsTablet ? ViewStates.Visible : ViewStates.Gone;
                item.FindViewById<TextView>(Resource.Id.text_listing_price).Text = h.ListPrice.ToUSCurrency("C0");
                // The percent is stored as a whole number, so 5.5 becomes 0.055 and P1 formats it
                // as 5.5 percent with one decimal. A missing value shows an em dash.
                item.FindViewById<TextView>(Resource.Id.text_listing_change).Text = h.ListPricePercentChange.HasValue ? (h.ListPricePercentChange.Value / 100.0M).ToString("P1") : "—";

                if(h.ListPricePercentChange.HasValue)
                {
                    // Only drops get the accent color. Rises and missing values keep the default
                    // color.
                    if (h.ListPricePercentChange.Value.IsNegative())
                        item.FindViewById<TextView>(Resource.Id.text_listing_change).SetTextColor(Resource.Color.text_mountain_meadow);
                }

                priceTable.AddView(item);

                // Each entry is compared with the list's last element, so no divider follows the
                // final row.
                if (h != history.Last())
                {
                    priceTable.AddView(layoutInflater.Inflate(Resource.Layout.fragment_property_details_pricing_divider, null));
                }
            });

            return view;
        }
    }
}
