/*
 * Builds the suites section of a property details screen and sends the user to a suite's own
 * details screen when one is tapped. Create shows the first 10 suites on tablets or 5 on phones as
 * table rows. When more exist, it reveals a see-all button that opens a dialog listing every suite
 * through SuitesAdapter. A tap on a row button or a dialog item ends in RedirectToPropertyDetails,
 * which navigates with only the suite's ids.
 */
using Android.Views;
using Android.Widget;
using ZENDENIX.Mobile.Droid.Fragments;
using ZENDENIX.Mobile.Shared;
using ZENDENIX.Mobile.Shared.Sdk;
using System;
using System.Linq;

namespace ZENDENIX.Mobile.Droid.Adapters
{
    public static class SuitesBuilder
    {
        public static View Create(PropertyDetailsAdapterBundle bundle)
        {
            var data = bundle.Data;
            // Counted against the full list later to decide whether the see-all button is needed.
            var suites = data.FullDetails.Suites.Take(ScreenHelper.IsTablet ? 10 : 5).ToList();

            var layoutInflater = (LayoutInflater)ApplicationContext.Activity.GetSystemService(Android.Content.Context.LayoutInflaterService);
            var view = layoutInflater.Inflate(Resource.Layout.include_suites, null);

            var suitesTable = view.FindViewById<TableLayout>(Resource.Id.suitesTable);
            suites.ForEach(s =>
            {
                var view3 = layoutInflater.Inflate(Resource.Layout.include_suites_row, null);

                var suiteButton = view3.FindViewById<TextView>(Resource.Id.suiteButton);
                suiteButton.Text = s.SuiteUnit;
                SetupEvents(s, suiteButton);

                // On tablets the hidden state is Invisible, which keeps the column's space so the
                // rows stay aligned; on phones Gone drops it. The period label is added only for
                // monthly or yearly periods: a period of 12 appends the description in
                // parentheses, while 6 shows the price alone.
                view3.FindViewById<TextView>(Resource.Id.textViewValue3).SetTextWithVisibility(
                    s.ForLeasePriceDisplay.ToUSCurrency() + ((s.ForLeasePricePeriodInMonths == 1 || s.ForLeasePricePeriodInMonths == 12) ? $" ({s.LeasePeriodDescription()})" : string.Empty),
                    ScreenHelper.IsTablet ? ViewStates.Invisible : ViewStates.Gone,
                    () => s.ForLeasePriceDisplay.HasValue);

                view3.FindViewById<TextView>(Resource.Id.textViewValue4).SetTextWithVisibility(
                    s.SuiteSize.ToString(),
                    ScreenHelper.IsTablet ? ViewStates.Invisible : ViewStates.Gone,
                    () => s.SuiteSize != null);

                view3.FindViewById<TextView>(Resource.Id.textViewValue2).SetTextWithVisibility(
                    s.DateAvailable.ToStringFormat("d"),
                    ScreenHelper.IsTablet ? ViewStates.Invisible : ViewStates.Gone);

                view3.FindViewById<TextView>(Resource.Id.textViewValue5).SetTextWithVisibility(
                    s.LeaseTermInMonths.ToString(),
                    ScreenHelper.IsTablet ? ViewStates.Invisible : ViewStates.Gone);

                suitesTable.AddView(view3);

                // Adds dividers only between rows, so none follows the last one.
                if (s != suites.Last())
                {
                    suitesTable.AddView(layoutInflater.Inflate(Resource.Layout.include_property_detail_details_table_row_divider, null));
                }
            });

            // With 8 suites on a phone, 5 rows are shown and this branch runs; with 5 or fewer it
            // does not.
            if (suites.Count < data.FullDetails.Suites.Count)
            {
                suitesTable.AddView(layoutInflater.Inflate(Resource.Layout.include_property_detail_details_table_row_divider, null));
                var seeAllButton = view.FindViewById<DrawableButton>(Resource.Id.seeAllButton);
                seeAllButton.Visibility = ViewStates.Visible;
                seeAllButton.Click += (sender, e) =>
                {
                    var viewSelectSuite = layoutInflater.Inflate(Resource.Layout.dialog_select_suite, null);
                    var args = new NotificationArgs { HidePositiveButton = true, MessageContentView = viewSelectSuite, Title = "Select Suite" };

                    var listViewSuites = viewSelectSuite.FindViewById<ListView>(Resource.Id.listView);
                    // The dialog lists the full suite list, not just the rows shown in the table.
                    var adapter = new SuitesAdapter(Resource.Layout.dialog_select_suite_row, data.FullDetails.Suites);
                    listViewSuites.Adapter = adapter;
                    SetupEvents(listViewSuites, adapter, args);

                    ApplicationContext.Activity.CustomDialogBuilder().Show(args);
                };
            }

            return view;
        }

        private static void SetupEvents(SuiteViewModel suite, TextView suiteButton)
        {
            suiteButton.Click += (sender, e) => RedirectToPropertyDetails(suite);
        }

        private static void SetupEvents(ListView list, SuitesAdapter adapter, NotificationArgs args)
        {
            // The listener is read when an item is clicked, not when the handler is attached. The
            // dialog is dismissed before navigating.
            list.ItemClick += (clicker, a) =>
            {
                args.CustomDialogListener.Dismiss();
                // The clicked position indexes the adapter's Results to find the suite.
                RedirectToPropertyDetails(adapter.Results[a.Position]);
            };
        }

        private static void RedirectToPropertyDetails(SuiteViewModel suite)
        {
            var context = NavigationContext.Default();
            // The target fragment gets only the property, listing and org ids under this key.
            context.Data.PutObject("zendenix:fragment_data", new PropertyDetailsFragmentBundle
            {
                Property = new PropertySearchResultView
                {
                    PropertyId = suite.PropertyId,
                    ListingId = suite.ListingId,
                    OrgId = suite.OrgId
                }
            });

            NavigationHelper.Redirect<PropertyDetailsFragment>(context);
        }
    }

    public class SuitesAdapter : BaseListAdapter<SuiteViewModel>
    {
        /// <summary>
        /// -1 means no row is selected.
        /// </summary>
        private int selectedIndex = -1;

        public SuitesAdapter(
            int rowResourceId,
            System.Collections.Generic.List<SuiteViewModel> results) : base(rowResourceId, results)
        {
            noResultsMessage = "No suites found";
        }

        protected override void UpdateView(View view, SuiteViewModel suite, int position, ViewGroup parent)
        {
            view.FindViewById<TextView>(Android.Resource.Id.Text1).Text = suite.SuiteUnit;
        }

        public int SelectedIndex
        {
            get { return this.selectedIndex; }
            // Setting the index refreshes the list so rows can redraw for the new selection.
            set
            {
                this.selectedIndex = value;
                NotifyDataSetChanged();
            }
        }
    }
}
