/*
 * Binds a list of home facts to rows and writes the user's edits back into each fact's override
 * value. When the property is in report mode, each fact gets a layout that matches its kind. The
 * base list holds either all override records or only the records in "your changes", chosen by a
 * flag. Update later swaps both that list and the HomeFactsList. CreateView picks the layout, and
 * UpdateView caches the row's controls in a tagged view holder and fills them.
 * SetupOverrideRecordEvents then attaches handlers that copy edits back. Lot size is stored in
 * square feet, and acre entries are converted at 43,560 sq ft per acre.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Text.Method;
using Android.Views;
using Android.Widget;
using Microsoft.Extensions.DependencyInjection;
using ZENDENIX.Mobile.Shared;
using ZENDENIX.Mobile.Shared.Sdk;

namespace ZENDENIX.Mobile.Droid.Adapters
{
    /// <summary>
    ///     An adapter for populating home facts.
    /// </summary>
    public class HomeFactsListAdapter : BaseListAdapter<HomeFactViewModel>
    {
        private readonly PropertySearchResultView property;
        /// <summary>
        /// Not readonly because Update replaces it. UpdateView reads its public and listing record
        /// lists by the row position, so those lists must be at least as long as the displayed
        /// list.
        /// </summary>
        private HomeFactsList homeFacts;
        /// <summary>
        /// Chooses between the two override lists, both in the constructor's base call and in
        /// Update.
        /// </summary>
        private readonly bool displayOnlyYourChanges;

        /// <summary>
        /// The base receives OverrideRecords when displayOnlyYourChanges is false and
        /// OverrideRecordsInYourChanges when it is true; Update repeats the same selection.
        /// </summary>
        public HomeFactsListAdapter(int rowResourceId, HomeFactsList homeFacts, PropertySearchResultView property,
            bool displayOnlyYourChanges)
            : base(rowResourceId, !displayOnlyYourChanges ? homeFacts.OverrideRecords : homeFacts.OverrideRecordsInYourChanges)
        {
            this.homeFacts = homeFacts;
            this.property = property;
            this.displayOnlyYourChanges = displayOnlyYourChanges;
        }

        protected override bool ReuseView(View convertView, HomeFactViewModel result, int position)
        {
            return false;
        }

        protected override View CreateView(HomeFactViewModel result, int position, ViewGroup parent)
        {
            // Starts from the constructor's row layout. Only report mode with one of the listed
            // descriptions switches layouts, so "Pool" gets the switch layout in report mode and
            // keeps the default row layout otherwise.
            var resource = rowResourceId;

            // override the layout for special cases if we are in the proper mode
            if (property.PropertyMode == PropertyMode.Report)
            {
                switch (result.Description)
                {
                    case "Property Type":
                        resource = Resource.Layout.report_create_draft_step3_item_propertytype;
                        break;
                    case "Bedrooms":
                    case "Total Baths":
                    case "Full Baths":
                    case "Partial Baths":
                    case "Living Area (sq ft)":
                    case "Garage (spaces)":
                    case "Year Built":
                        resource = Resource.Layout.report_create_draft_step3_item_edittext;
                        break;
                    case "Pool":
                        resource = Resource.Layout.report_create_draft_step3_item_switch;
                        break;
                    case "Lot Size":
                        resource = Resource.Layout.report_create_draft_step3_item_edittext_with_spinner;
                        break;
                    default:
                        break;
                }
            }

            // With a null root, the inflated view is not attached, and the root element's layout
            // parameters are not resolved against the parent.
            return layoutInflater.Inflate(resource, null);
        }

        protected override void UpdateView(View view, HomeFactViewModel homeFact, int position, ViewGroup parent)
        {
            // create the ViewHolder
            var viewHolder = view.GetTag(Resource.Id.viewholder).UnWrap<HomeFactRowViewHolder>();

            // FindViewById returns null for ids absent from the inflated layout, so the holder's
            // non-null fields reflect which layout this row uses, and every later branch checks
            // them.
            if (viewHolder == null)
            {
                viewHolder = new HomeFactRowViewHolder
                {
                    Key = view.FindViewById<TextView>(Resource.Id.homefact_key),
                    Value = view.FindViewById<TextView>(Resource.Id.homefact_value),
                    Value2 = view.FindViewById<TextView>(Resource.Id.homefact_value_2),
                    Value3 = view.FindViewById<TextView>(Resource.Id.homefact_value_3),
                    EditText = view.FindViewById<EditText>(Resource.Id.homefact_value_edittext),
                    Spinner = view.FindViewById<Spinner>(Resource.Id.homefact_value_spinner),
                    UnitSpinner = view.FindViewById<Spinner>(Resource.Id.homefact_value_unit_spinner),
                    Switch = view.FindViewById<CustomToggleSwitch>(Resource.Id.homefact_value_switch),
                };
                // Stored on the view so that later binds of the same view reuse the cached
                // lookups.
                view.SetTag(Resource.Id.viewholder, viewHolder.Wrap());
            }

            // populate it
            viewHolder.Key.Text = homeFact.Description;

            // map the public records
            if (viewHolder.Value != null)
            {
                // The homeFact parameter is replaced by the public record at the same position;
                // Key was already set from the displayed fact's description.
                homeFact = homeFacts.PublicRecords[position];
                viewHolder.Value.TextFormatted = homeFact.PublicValue.ToHtml();
            }

            // map the listing records
            if (viewHolder.Value2 != null)
            {
                homeFact = homeFacts.ListingRecords[position];
                viewHolder.Value2.TextFormatted = homeFact.ListingValue.ToHtml();
            }

            // The third value column is shown only in report mode and collapsed otherwise.
            if (viewHolder.Value3 != null)
            {
                viewHolder.Value3.Visibility = property.PropertyMode == PropertyMode.Report
                    ? ViewStates.Visible
                    : ViewStates.Gone;
            }

            // map the editable home records
            if (viewHolder.EditText != null || viewHolder.Spinner != null || viewHolder.Switch != null)
            {
                // Restores the displayed override record, because the branches above may have
                // replaced homeFact with a public or listing record, and edits must land on the
                // override record.
                homeFact = results[position];

                switch (homeFact.Description)
                {
                    case "Property Type":

                        // Each label maps to a code string. The selection below matches the
                        // override value, or, when the override is null, the property's
                        // PropertyType enum as its integer text.
                        var propertyTypes = new List<KeyValuePair<string, string>>
                        {
                            new KeyValuePair<string, string>("Single Family Residence", "1")
                            , new KeyValuePair<string, string>("Condo/Townhome/Apt", "5")
                            , new KeyValuePair<string, string>("Mobile/Manufactured", "4")
                            , new KeyValuePair<string, string>("Multifamily/Multiplex", "2")
                            , new KeyValuePair<string, string>("Lot/Land", "7")
                            , new KeyValuePair<string, string>("Farm/Ranch", "3")
                            , new KeyValuePair<string, string>("CoOp", "6")
                            , new KeyValuePair<string, string>("Other Residential", "8")
                        };

                        var propertyTypesSpinnerAdapter = new KeyValuePairListSpinnerAdapter<string>(Android.Resource.Layout.SimpleSpinnerItem,
                            Android.Resource.Layout.SimpleSpinnerDropDownItem, propertyTypes);
                        propertyTypesSpinnerAdapter.SetDropDownViewResource(Android.Resource.Layout.SimpleSpinnerDropDownItem);
                        viewHolder.Spinner.Adapter = propertyTypesSpinnerAdapter;
                        viewHolder.Spinner.SetSelection(propertyTypes.IndexOf(
                            i => i.Value == (homeFact.OverrideValue ?? ((int)(property).PropertyType).ToString())));
                        break;

                    case "Bedrooms":
                    case "Total Baths":
                    case "Full Baths":
                    case "Partial Baths":
                    case "Living Area (sq ft)":
                    case "Year Built":
                        // A null override shows as empty, and thousands separators are removed, so
                        // "2,150" becomes "2150".
                        viewHolder.EditText.Text = (homeFact.OverrideValue ?? "").Replace(",", "");
                        break;
                    case "Garage (spaces)":
                        viewHolder.EditText.Text = homeFact.OverrideValue;
                        // Garage keeps its commas and uses plain text input, unlike the other
                        // numeric facts.
                        viewHolder.EditText.InputType = global::Android.Text.InputTypes.ClassText;
                        break;
                    case "Pool":
                        // Only the exact string "1" turns the switch on; null, "0" or anything
                        // else leaves it off.
                        viewHolder.Switch.Checked = homeFact.OverrideValue == "1";
                        break;
                    case "Lot Size":
                        var sqFt = !string.IsNullOrEmpty(homeFact.OverrideValue) ? Convert.ToDouble(homeFact.OverrideValue) : 0; // already converted to sq ft
                        var acres = sqFt / 43560.0;
                        viewHolder.EditText.Text = acres < 0.25 ? (sqFt > 0 ? sqFt.ToString() : "") : acres.ToString();

                        var units = new List<KeyValuePair<string, string>> { new KeyValuePair<string, string>("acres", "acres"), new KeyValuePair<string, string>("sqft", "sqft") };
                        var unitsSpinnerAdapter = new KeyValuePairListSpinnerAdapter<string>(Android.Resource.Layout.SimpleSpinnerItem,
                            Android.Resource.Layout.SimpleSpinnerDropDownItem, units);
                        unitsSpinnerAdapter.SetDropDownViewResource(Android.Resource.Layout.SimpleSpinnerDropDownItem);
                        if (viewHolder.UnitSpinner != null)
                        {
                            viewHolder.UnitSpinner.Adapter = unitsSpinnerAdapter;
                            viewHolder.UnitSpinner.SetSelection(acres < 0.25 && sqFt > 0 ? 1 : 0);
                        }
                        break;
                }

                // setup the events
                SetupOverrideRecordEvents(viewHolder, homeFact);
            }
        }

        /// <summary>
        /// Runs on every UpdateView call for a row with editable controls and adds new handlers
        /// with +=, each capturing this holder and this fact.
        /// </summary>
        private void SetupOverrideRecordEvents(HomeFactRowViewHolder viewHolder, HomeFactViewModel homeFact)
        {
            if (viewHolder.Spinner != null)
            {
                viewHolder.Spinner.ItemSelected += (sender, e) =>
                {
                    var items = viewHolder.Spinner.Adapter as KeyValuePairListSpinnerAdapter<string>;
                    // Stores the pair's Value, the code (for example "5" for Condo/Townhome/Apt),
                    // not the displayed label.
                    homeFact.OverrideValue = items.Results[e.Position].Value;
                };
            }

            if (viewHolder.EditText != null)
            {
                viewHolder.EditText.TextChanged += (sender, e) =>
                {
                    // The raw text is stored first; for Lot Size it is then rewritten as square
                    // feet when acres is selected.
                    homeFact.OverrideValue = e.Text.ToString();

                    // convert acres to square feet
                    if (homeFact.Description == "Lot Size")
                    {
                        ConvertLotSizeValue(homeFact, viewHolder.UnitSpinner);
                    }
                };
            }

            if (viewHolder.UnitSpinner != null)
            {
                // Re-reads the edit box so the conversion applies to the displayed number rather
                // than a value already converted. With "2" and acres, the result is "87120"; after
                // switching to sqft, it stays "2".
                viewHolder.UnitSpinner.ItemSelected += (sender, e) =>
                {
                    // reload the update value
                    homeFact.OverrideValue = viewHolder.EditText.Text;
                    ConvertLotSizeValue(homeFact, viewHolder.UnitSpinner);
                };
            }

            if (viewHolder.Switch != null)
            {
                viewHolder.Switch.CheckedChange += (sender, e) =>
                {
                    // Stores "1" or "0", the same encoding UpdateView checks when setting Checked.
                    homeFact.OverrideValue = e ? "1" : "0";
                };
            }
        }

        private void ConvertLotSizeValue(HomeFactViewModel homeFact, Spinner unitSpinner)
        {
            double value;
            // Converts only when index 0 (acres) is selected and the text parses, so "0.5" becomes
            // "21780". With sqft selected, or with text that doesn't parse, the value stays as
            // typed.
            if (unitSpinner.SelectedItemPosition == 0 && !string.IsNullOrEmpty(homeFact.OverrideValue) &&
                double.TryParse(homeFact.OverrideValue, out value))
            {
                homeFact.OverrideValue = Convert.ToString(value * 43560);
            }
        }

        public void Update(HomeFactsList homeFacts)
        {
            // Must match the constructor's selection. Both fields are set before
            // NotifyDataSetChanged so that rebinding reads the new lists together.
            results = !displayOnlyYourChanges ? homeFacts.OverrideRecords : homeFacts.OverrideRecordsInYourChanges;
            this.homeFacts = homeFacts;
            NotifyDataSetChanged();
        }
    }

    /// <summary>
    ///     A ViewHolder pattern to facilitate building out the home fact view.
    /// </summary>
    internal class HomeFactRowViewHolder
    {
        /// <summary>
        /// Key is used without a null check, so every row layout must contain homefact_key; the
        /// other controls may be null depending on the layout.
        /// </summary>
        public global::Android.Widget.TextView Key { get; set; }
        public global::Android.Widget.TextView Value { get; set; }
        public global::Android.Widget.TextView Value2 { get; set; }
        public global::Android.Widget.TextView Value3 { get; set; }
        public global::Android.Widget.EditText EditText { get; set; }
        public Spinner Spinner { get; set; }
        public Spinner UnitSpinner { get; set; }
        public CustomToggleSwitch Switch { get; set; }
    }
}
