/*
 * Builds the units table: one row per unit with unit number, monthly rent, bed and bath counts and
 * square footage, with divider rows between units. Missing values are hidden: Invisible on
 * tablets, which keeps the columns' space, and Gone on phones. Tablets show beds and baths in
 * separate columns, while phones combine them in one cell.
 */
using Android.Views;
using Android.Widget;
using ZENDENIX.Mobile.Droid.Fragments;
using ZENDENIX.Mobile.Shared;
using System.Linq;

namespace ZENDENIX.Mobile.Droid.Adapters
{
    public static class UnitsBuilder
    {
        public static View Create(PropertyDetailsAdapterBundle bundle)
        {
            var data = bundle.Data;
            var units = data.FullDetails.Units;

            var layoutInflater = (LayoutInflater)ApplicationContext.Activity.GetSystemService(Android.Content.Context.LayoutInflaterService);
            var view = layoutInflater.Inflate(Resource.Layout.include_units, null);

            var unitsTable = view.FindViewById<TableLayout>(Resource.Id.unitsTable);
            units.ForEach(s =>
            {
                var view3 = layoutInflater.Inflate(Resource.Layout.include_units_row, null);

                view3.FindViewById<TextView>(Resource.Id.unitNumber).Text = s.UnitNumber;

                // The hidden state passed here is Invisible on tablets and Gone on phones. The
                // predicate tests whether there is a rent to show.
                view3.FindViewById<TextView>(Resource.Id.textViewValue1).SetTextWithVisibility(
                    $"{s.ActualRent.ToUSCurrency()} (Monthly)",
                    ScreenHelper.IsTablet ? ViewStates.Invisible : ViewStates.Gone,
                    () => s.ActualRent.HasValue);

                view3.FindViewById<TextView>(Resource.Id.textViewValue3).SetTextWithVisibility(
                    $"{s.SquareFootage()} sqft",
                    ScreenHelper.IsTablet ? ViewStates.Invisible : ViewStates.Gone,
                    () => !string.IsNullOrEmpty(s.SquareFootage()));

                if (ScreenHelper.IsTablet)
                {
                    // The tablet columns get no predicate, and a missing count becomes empty text.
                    // The ternary always yields Invisible here, because this branch runs only on
                    // tablets.
                    view3.FindViewById<TextView>(Resource.Id.textViewValue2).SetTextWithVisibility(
                        s.NumberBeds.HasValue ? s.NumberBeds.Value.ToString("N0") : "",
                        ScreenHelper.IsTablet ? ViewStates.Invisible : ViewStates.Gone);

                    view3.FindViewById<TextView>(Resource.Id.textViewValue4).SetTextWithVisibility(
                        s.NumberBaths.HasValue ? s.NumberBaths.Value.ToString("N0") : "",
                        ScreenHelper.IsTablet ? ViewStates.Invisible : ViewStates.Gone);
                }
                else
                {
                    // Example: 3 beds and no bath count give "3 bd /  ba". The cell is hidden only
                    // when both counts are missing.
                    view3.FindViewById<TextView>(Resource.Id.textViewValue2).SetTextWithVisibility(
                        $"{(s.NumberBeds.HasValue ? s.NumberBeds.Value.ToString("N0") : "")} bd / {(s.NumberBaths.HasValue ? s.NumberBaths.Value.ToString("N0") : "")} ba",
                        ScreenHelper.IsTablet ? ViewStates.Invisible : ViewStates.Gone,
                        () => s.NumberBeds.HasValue || s.NumberBaths.HasValue);
                }

                unitsTable.AddView(view3);

                // units.Last() is evaluated for every unit. A divider follows each unit except one
                // equal to the last, so none trails the table.
                if (s != units.Last())
                {
                    unitsTable.AddView(layoutInflater.Inflate(Resource.Layout.include_property_detail_details_table_row_divider, null));
                }
            });

            return view;
        }
    }
}
