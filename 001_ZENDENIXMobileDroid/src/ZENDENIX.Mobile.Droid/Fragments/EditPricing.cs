/*
 * Lets the user override the comp-analysis valuation: a single value and a from/to range, shown
 * next to the original pre-override figures. Initialize caches the input and label views and then
 * wires the buttons, and Display fills them from State.CompAnalysis.Valuation. Save parses the
 * inputs, posts them in a background task, copies them into the local valuation, and publishes a
 * ReportCompAnalysisPriceChanged refresh message before going back. Reset clears the local
 * valuation and the inputs without calling the server.
 */
using System;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using Android.OS;
using Android.Widget;
using Android.Views;
using Android.App;

using ZENDENIX.Mobile.Shared;
using ZENDENIX.Mobile.Shared.Sdk;

namespace ZENDENIX.Mobile.Droid.Fragments
{
    public class DeliveryPriceFragment : DataFragmentBase<ReportCreateFragmentBundle>
    {
        /// <summary>
        /// These are the editable override inputs. Display fills them only when an override differs
        /// from the original.
        /// </summary>
        EditText priceText;
        EditText priceFromText;
        EditText priceToText;

        /// <summary>
        /// These are read-only labels showing the pre-override valuation.
        /// </summary>
        TextView originalPrice;
        TextView originalPriceRange;
        TextView originalPricePerSqft;

        TextView lastUpdated;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            layoutResourceId = Resource.Layout.reportscreate_pricing;
            analyticsView = "Report Comp Analysis: Edit Pricing";
        }

        protected override void Initialize(Bundle savedInstanceState)
        {
            // view and values
            priceText = layoutView.FindViewById<EditText>(Resource.Id.pricing_value);
            priceFromText = layoutView.FindViewById<EditText>(Resource.Id.pricing_range_from);
            priceToText = layoutView.FindViewById<EditText>(Resource.Id.pricing_range_to);

            originalPrice = layoutView.FindViewById<TextView>(Resource.Id.pricing_original_value);
            originalPriceRange = layoutView.FindViewById<TextView>(Resource.Id.pricing_original_range);
            originalPricePerSqft = layoutView.FindViewById<TextView>(Resource.Id.pricing_original_persqft);

            lastUpdated = layoutView.FindViewById<TextView>(Resource.Id.pricing_value_last_updated);

            SetupEvents();
        }

        void SetupEvents()
        {
            // cancel
            layoutView.FindViewById<Button>(Resource.Id.pricing_btn_cancel).Click += (sender, e) =>
                NavigationHelper.Back(false, false);

            // reset prices 
            layoutView.FindViewById<Button>(Resource.Id.pricing_btn_reset).Click += (sender, e) =>
            {
                // Reset clears the per-sqft value as well as the three edited values, and only in
                // the local model; nothing is saved until Save is tapped.
                var comparables = data.State.CompAnalysis.Valuation;

                comparables.Value = comparables.ValueFrom = comparables.ValueTo = comparables.ValuePerSqFt = null;

                priceText.Text = priceFromText.Text = priceToText.Text = "";
            };

            // save changes to server
            layoutView.FindViewById<Button>(Resource.Id.pricing_btn_save).Click += (sender, e) =>
            {
                // WaitForTask shows "Saving..." while the background work runs and shows the given
                // error text on failure. The same token source cancels both the wait and the task.
                Activity.WaitForTask(TaskActionsDroid.LogExceptions(Task.Run(async () =>
                    {
                        // The living area from the property is sent with every request.
                        var request = new PropertyValuationRequestInputModel
                        {
                            Valuation = new PropertyValuationInputModel(),
                            LivingAreaInSqFt = data.State.Property.LivingAreaInSqFt()
                        };

                        // Each field is sent only if it parses as currency in the current culture.
                        // For example, "350,000" in an en-US culture becomes 350000. A blank or
                        // unparseable field, or one above int.MaxValue, is left null and so clears
                        // that value locally after the save.
                        int i;

                        // get single valuation
                        if (!string.IsNullOrEmpty(priceText.Text) && int.TryParse(priceText.Text, NumberStyles.Currency, CultureInfo.CurrentCulture, out i))
                            request.Valuation.Value = i;

                        // get valuation From 
                        if (!string.IsNullOrEmpty(priceFromText.Text) && int.TryParse(priceFromText.Text, NumberStyles.Currency, CultureInfo.CurrentCulture, out i))
                            request.Valuation.ValueFrom = i;

                        // get valuation To
                        if (!string.IsNullOrEmpty(priceToText.Text) && int.TryParse(priceToText.Text, NumberStyles.Currency, CultureInfo.CurrentCulture, out i))
                            request.Valuation.ValueTo = i;

                        // call the api
                        await DataSdk.Properties.SavePropertyValuationAsync(data.State.PropertyId, request, default(CancellationToken));

                        // update local values
                        data.State.CompAnalysis.Valuation.Value = request.Valuation.Value == null ? null : (long?)request.Valuation.Value;
                        // The int? request values are widened to the long? model fields; null
                        // stays null. The per-sqft value is not updated here.
                        data.State.CompAnalysis.Valuation.ValueFrom = request.Valuation.ValueFrom == null ? null : (long?)request.Valuation.ValueFrom;
                        data.State.CompAnalysis.Valuation.ValueTo = request.Valuation.ValueTo == null ? null : (long?)request.Valuation.ValueTo;

                        // The refresh message carries the updated comp analysis, and navigation
                        // goes back only after the save and the local update succeed.
                        RunOnUi(() =>
                        {
                            // Publish message telling the comp analysis screen to update itself
                            MessageHub.PublishAsync(new FragmentRefreshMessage(
                                new object(), CommonEnums.RefreshType.ReportCompAnalysisPriceChanged, data.State.CompAnalysis));

                            NavigationHelper.Back(false, false);
                        });
                    }, cts.Token)),
                        "Saving...",
                        "Error updating property valuation",
                        cancellationTokenSource: cts);

                // The analytics event is logged as soon as the save is started, whatever its
                // outcome.
                Analytics.Event(new AnalyticsEvent("Comp Analysis Price/Range Updated"), true);
            };
        }

        protected override void Display()
        {
            base.Display();

            // Each input is filled only when its value is set and differs from the original. For
            // example, a Value of 350000 equal to PreOverrideValue leaves the field empty. A
            // differing value shows as "350,000" once "C0" formatting and the "$" are stripped.
            var model = data.State.CompAnalysis.Valuation;

            // valuation - avoid setting if the modified value is equal to the premodified value, to avoid setting
            // the field to null
            if (model.Value != null && model.Value != model.PreOverrideValue)
                priceText.Text = model.Value.Value.ToString("C0").Replace("$", "");
            if (model.ValueFrom != null && model.ValueFrom != model.PreOverrideValueFrom)
                priceFromText.Text = model.ValueFrom.Value.ToString("C0").Replace("$", "");
            if (model.ValueTo != null && model.ValueTo != model.PreOverrideValueTo)
                priceToText.Text = model.ValueTo.Value.ToString("C0").Replace("$", "");

            // original valuation
            originalPrice.Text = (model.PreOverrideValue ?? 0).ToString("C0");
            // Missing original values are shown as zero currency, not as blanks.
            originalPriceRange.Text = (model.PreOverrideValueFrom ?? 0).ToString("C0") + " - " + (model.PreOverrideValueTo ?? 0).ToString("C0");
            originalPricePerSqft.Text = "(or " + (model.PreOverrideValuePerSqFt ?? 0).ToString("C0") + " per sqft)";

            // last updated
            if (model.LastModifiedDate != DateTime.MinValue)
            {
                // A DateTime.MinValue date counts as never modified and leaves the label
                // untouched.
                lastUpdated.Text = model.LastModifiedDate.ToShortDateString();
            }
        }

        protected override void UpdateActionBarView(ActionBar actionBar)
        {
            // The plain action bar layout is used, with a fixed title.
            actionBar.SetCustomView(Resource.Layout.actionbar_view);
            SetTitle("Edit Pricing");
        }
    }
}
