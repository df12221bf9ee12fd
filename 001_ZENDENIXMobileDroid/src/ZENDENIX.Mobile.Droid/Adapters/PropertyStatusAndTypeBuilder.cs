/*
 * Binds the property filter screen's status and type lists and its closed-date field to a
 * SearchCriteriaSettings object and a fragment bundle. The constructor first derives the
 * closed-date UI state (recent option or explicit range) from the criteria. Create then builds or
 * refreshes the four list adapters and wires handlers once. Toggles in the lists write straight
 * into the criteria, while closed-date edits stay in the bundle until Save copies them back. A
 * date chosen in the picker comes back through SetDateRangeValue. Reset swaps in new criteria and
 * rebuilds the lists without adding handlers a second time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZENDENIX.Mobile.Droid.Activities;
using ZENDENIX.Mobile.Droid.Fragments;
using ZENDENIX.Mobile.Shared;
using Android.App;
using Android.Views;
using Android.Widget;

namespace ZENDENIX.Mobile.Droid.Adapters
{
    public class PropertyStatusAndTypeBuilder
    {
        private PropertyFilterFragment fragment;
        private View layoutView;
        /// <summary>
        /// Holds the closed-date mode, the recent-option index and the range dates, kept apart from
        /// criteria until Save.
        /// </summary>
        private PropertyFilterFragmentBundle data;
        private SearchCriteriaSettings criteria;

        public event EventHandler Changed;

        private ListView transactionTypeList;
        private PropertyStatusAndTypeListAdapter transactionTypeAdapter;

        private ListView listingStatusList;
        private PropertyStatusAndTypeListAdapter listingStatusAdapter;

        private ListView distressedStatusList;
        private PropertyStatusAndTypeListAdapter distressedStatusAdapter;

        private ListView propertyTypeList;
        private PropertyStatusAndTypeListAdapter propertyTypeAdapter;

        private BasicPropertyFilterRadio closedDate;
        private ViewGroup closedDateContainer;
        private Spinner closedDateSpinner;
        private ViewGroup closedDateRangeContainer;
        private Button closedDateFromValue;
        private Button closedDateToValue;
        private Button closedDateFromClear;
        private Button closedDateToClear;

        /// <summary>
        /// Records which range button opened the date picker, so SetDateRangeValue knows which end
        /// to fill.
        /// </summary>
        private bool showingDateRangeFrom;

        public PropertyStatusAndTypeBuilder(PropertyFilterFragment fragment, View layoutView, PropertyFilterFragmentBundle data)
        {
            this.fragment = fragment;
            this.layoutView = layoutView;
            this.data = data;

            this.criteria = data.Settings;

            PopulateClosedDateData();
            Create();
        }

        /// <summary>
        /// The first call creates each adapter. Later calls only pass new items to the existing
        /// adapters, so click handlers that index into adapter.Results keep working. Pass
        /// setupEvents false on any call after the first, because += would attach every handler
        /// again.
        /// </summary>
        public void Create(bool setupEvents = true)
        {
            transactionTypeList = layoutView.FindViewById<ListView>(Resource.Id.transaction_type_list);

            var transactionTypes = criteria.GetTransactionTypeOptions();
            if (transactionTypeAdapter == null)
                transactionTypeList.Adapter = transactionTypeAdapter = new PropertyStatusAndTypeListAdapter(Resource.Layout.CheckableListRow, transactionTypes);
            else
                transactionTypeAdapter.UpdateResults(transactionTypes);
            transactionTypeList.SetHeightBasedOnChildren();

            listingStatusList = layoutView.FindViewById<ListView>(Resource.Id.listing_status_list);

            // When neither For Sale nor For Lease is included, only the option labelled "Closed"
            // stays. For example, with only public records selected, the list shrinks to the
            // single Closed row.
            var listingStatusItems = criteria
                .GetListingStatusOptions()
                .Where(
                    ls => criteria.IncludeTransactionTypeForSale ||
                        criteria.IncludeTransactionTypeForLease ||
                        ls.LabelText == "Closed"
                    )
                .ToList();

            if (listingStatusAdapter == null)
                listingStatusList.Adapter = listingStatusAdapter = new PropertyStatusAndTypeListAdapter(Resource.Layout.CheckableListRow, listingStatusItems);
            else
                listingStatusAdapter.UpdateResults(listingStatusItems);
            listingStatusList.SetHeightBasedOnChildren();

            distressedStatusList = layoutView.FindViewById<ListView>(Resource.Id.distressed_status_list);

            var distressedStatusItems = criteria.GetDistressedStatusOptions();
            if (distressedStatusAdapter == null)
                distressedStatusList.Adapter = distressedStatusAdapter = new PropertyStatusAndTypeListAdapter(Resource.Layout.CheckableListRow, distressedStatusItems);
            else
                distressedStatusAdapter.UpdateResults(distressedStatusItems);
            distressedStatusList.SetHeightBasedOnChildren();

            var includeAllSwitch = layoutView.FindViewById<CustomToggleSwitch>(Resource.Id.all_property_types_switch);
            includeAllSwitch.Checked = criteria.IncludeAllPropertyTypes;

            propertyTypeList = layoutView.FindViewById<ListView>(Resource.Id.property_type_list);
            var propertyTypeItems = GetPropertyTypeOptions();
            if (propertyTypeAdapter == null)
                propertyTypeList.Adapter = propertyTypeAdapter = new PropertyStatusAndTypeListAdapter(Resource.Layout.CheckableListRowSmaller, propertyTypeItems);
            else
                propertyTypeAdapter.UpdateResults(propertyTypeItems);

            propertyTypeList.SetHeightBasedOnChildren();

            CreateClosedDateField();

            if (setupEvents)
                SetupEvents();
        }

        /// <summary>
        /// On a phone with "all property types" on, the list is emptied so individual types are
        /// hidden. A tablet always shows them.
        /// </summary>
        private List<SearchCriteriaSettingsOption> GetPropertyTypeOptions()
        {
            return ScreenHelper.IsTablet || !criteria.IncludeAllPropertyTypes
                ? criteria.GetPropertyTypeOptions()
                : new List<SearchCriteriaSettingsOption>();
        }

        private void SetupEvents()
        {   
            // Listing statuses depend on the sale and lease flags, so they are rebuilt and
            // re-measured after every transaction-type toggle.
            transactionTypeList.ItemClick += (sender, e) =>
            {
                var switchView = e.View.FindViewById<CustomToggleSwitch>(Resource.Id.switch_view);
                var item = transactionTypeAdapter.Results[e.Position];
                // Header rows carry no setting and ignore taps.
                if (item.IsHeader) return;
                switchView.UpdateValue(!switchView.Checked, true);
                item.SetSetting(switchView.Checked);

                transactionTypeAdapter.NotifyDataSetChanged();

                var listingStatusItems = criteria
                    .GetListingStatusOptions()
                    .Where(
                        ls => criteria.IncludeTransactionTypeForSale ||
                            criteria.IncludeTransactionTypeForLease ||
                            ls.LabelText == "Closed"
                        )
                    .ToList();
                listingStatusAdapter.UpdateResults(listingStatusItems);
                listingStatusList.SetHeightBasedOnChildren();

                OnChanged();
            };

            listingStatusList.ItemClick += (sender, e) =>
            {
                var switchView = e.View.FindViewById<CustomToggleSwitch>(Resource.Id.switch_view);
                var item = listingStatusAdapter.Results[e.Position];
                if (item.IsHeader) return;
                switchView.UpdateValue(!switchView.Checked, true);
                item.SetSetting(switchView.Checked);
                OnChanged();
            };

            distressedStatusList.ItemClick += (sender, e) =>
            {
                var switchView = e.View.FindViewById<CustomToggleSwitch>(Resource.Id.switch_view);
                var item = distressedStatusAdapter.Results[e.Position];
                // Tapping a checked distressed row does nothing, so these rows can only be
                // switched on by a tap. Afterwards the whole list is redrawn, not just the tapped
                // row.
                if (item.IsHeader || switchView.Checked == true) return;
                switchView.UpdateValue(true, true);
                item.SetSetting(true);

                distressedStatusAdapter.NotifyDataSetChanged();

                OnChanged();
            };

            // The switch is set from the criteria before its handler is attached. Toggling it
            // swaps the property-type list contents, and only phones re-measure the list height.
            var allPropertyTypesSwitch = layoutView.FindViewById<CustomToggleSwitch>(Resource.Id.all_property_types_switch);
            allPropertyTypesSwitch.Checked = criteria.IncludeAllPropertyTypes;
            allPropertyTypesSwitch.CheckedChange += (o, e) =>
            {
                criteria.SetIncludeAllPropertyTypes(allPropertyTypesSwitch.Checked);
                propertyTypeAdapter.UpdateResults(GetPropertyTypeOptions());
                
                if (!ScreenHelper.IsTablet)
                    propertyTypeList.SetHeightBasedOnChildren();
            };

            // Unlike the other lists, there is no header check here and no Changed event.
            // Unchecking any single type also turns the "all types" switch off.
            propertyTypeList.ItemClick += (sender, e) =>
            {
                var switchView = e.View.FindViewById<CustomToggleSwitch>(Resource.Id.switch_view);

                switchView.UpdateValue(!switchView.Checked, true);
                propertyTypeAdapter.Results[e.Position].SetSetting(switchView.Checked);

                if (!switchView.Checked)
                    allPropertyTypesSwitch.UpdateValue(false, true);
            };
        }

        /// <summary>
        /// First clears the bundle's closed-date state, then rebuilds it from criteria. A missing
        /// end counts as today (UTC). Example: From = today minus 30 days and To = null gives
        /// dayRange 30. If an option has Value 30, recent mode is used with that option's index.
        /// Otherwise range mode is used, holding the raw criteria dates.
        /// </summary>
        private void PopulateClosedDateData()
        {
            data.ClosedDateViewRange = false;
            data.ClosedDateRecentIndex = null;
            data.ClosedDateRangeFrom = data.ClosedDateRangeTo = null;

            if (criteria.ClosedDateFrom != null || criteria.ClosedDateTo != null)
            {
                var to = criteria.ClosedDateTo ?? DateTime.UtcNow.Date;
                var from = criteria.ClosedDateFrom ?? DateTime.UtcNow.Date;
                var dayRange = (int)to.Subtract(from).TotalDays;

                if (
                    Constants.Search.Filters.DATE_RANGE_OPTIONS.IndexOf(
                        x => x.Value == dayRange) > -1)
                {
                    data.ClosedDateViewRange = false;
                    data.ClosedDateRecentIndex =
                        Constants.Search.Filters.DATE_RANGE_OPTIONS.IndexOf(
                            x => x.Value == dayRange);
                }
                else
                {
                    data.ClosedDateViewRange = true;
                    data.ClosedDateRangeFrom = criteria.ClosedDateFrom;
                    data.ClosedDateRangeTo = criteria.ClosedDateTo;
                }
            }
        }

        private void CreateClosedDateField()
        {
            closedDateContainer = layoutView.FindViewById<ViewGroup>(Resource.Id.status_closed_date_field);

            var radioGroup = layoutView.FindViewById<RadioGroup>(Resource.Id.status_closed_date_field_radio);
            // The radio group is reset to "recent" on every call. The real mode is applied by
            // UpdateClosedDateDisplay, either at the end of the first call or by Reset.
            radioGroup.Check(Resource.Id.status_closed_date_field_radio_recent);

            // A non-null spinner means the views and handlers already exist. Later calls stop
            // here, so handlers are attached only once.
            if (closedDateSpinner != null) return;

            closedDateSpinner = closedDateContainer.FindViewById<Spinner>(Resource.Id.closed_within_spinner_list);
            closedDateRangeContainer = closedDateContainer.FindViewById<ViewGroup>(Resource.Id.closed_date_field_range_container);
            closedDateFromValue = closedDateRangeContainer.FindViewById<Button>(Resource.Id.closed_date_field_range_from);
            closedDateToValue = closedDateRangeContainer.FindViewById<Button>(Resource.Id.closed_date_field_range_to);
            closedDateFromClear = closedDateRangeContainer.FindViewById<Button>(Resource.Id.closed_date_field_range_from_clear);
            closedDateToClear = closedDateRangeContainer.FindViewById<Button>(Resource.Id.closed_date_field_range_to_clear);

            // Maps the two radio buttons to ClosedDateViewRange: Value 0 is recent, Value 1 is
            // range.
            closedDate = new BasicPropertyFilterRadio
            {
                RadioGroup = radioGroup,
                Options = new List<BasicPropertyFilterRadioOption>
                    {
                        new BasicPropertyFilterRadioOption
                        {
                            ResourceId = Resource.Id.status_closed_date_field_radio_recent,
                            Value = 0
                        },
                        new BasicPropertyFilterRadioOption
                        {
                            ResourceId = Resource.Id.status_closed_date_field_radio_range,
                            Value = 1
                        }
                    },
                GetSetting = () =>
                {
                    if (data.ClosedDateViewRange) return 1;

                    return 0;
                },
                SetSetting = (val) =>
                {
                    data.ClosedDateViewRange = val == 1;
                }
            };

            // The last option is the range button. Picking it hides the spinner and shows the
            // from/to container, and picking the other does the reverse.
            closedDate.RadioGroup.CheckedChange += (object sender, RadioGroup.CheckedChangeEventArgs e) =>
            {
                data.ClosedDateViewRange = e.CheckedId == closedDate.Options.Last().ResourceId;
                closedDateSpinner.Visibility = !data.ClosedDateViewRange ? ViewStates.Visible : ViewStates.Gone;
                closedDateRangeContainer.Visibility = data.ClosedDateViewRange ? ViewStates.Visible : ViewStates.Gone;
            };

            var closedDateOptions = Constants.Search.Filters.DATE_RANGE_OPTIONS;

            var adapter = new KeyValuePairListSpinnerAdapter<int>(
                Android.Resource.Layout.SimpleSpinnerItem,
                Android.Resource.Layout.SimpleSpinnerDropDownItem,
                closedDateOptions,
                false);

            closedDateSpinner.Adapter = adapter;
            // Only the index is stored. Save treats index 0 like no recent filter and clears the
            // criteria dates.
            closedDateSpinner.ItemSelected += (object sender, AdapterView.ItemSelectedEventArgs e) =>
            {
                data.ClosedDateRecentIndex = e.Position;
            };

            // The picker starts from the stored date or from now. The chosen date returns through
            // SetDateRangeValue, which reads the flag set here.
            closedDateFromValue.Click += (object sender, EventArgs e) =>
            {
                showingDateRangeFrom = true;
                new DatePickerDialogFragment(ApplicationContext.Activity, data.ClosedDateRangeFrom ?? DateTime.Now, fragment)
                    .Show(ApplicationContext.Activity.FragmentManager, null);
            };

            closedDateToValue.Click += (object sender, EventArgs e) =>
            {
                showingDateRangeFrom = false;
                new DatePickerDialogFragment(ApplicationContext.Activity, data.ClosedDateRangeTo ?? DateTime.Now, fragment)
                    .Show(ApplicationContext.Activity.FragmentManager, null);
            };

            // Clearing touches only the bundle and the label. The criteria keep their old value
            // until Save.
            closedDateFromClear.Click += (object sender, EventArgs e) =>
            {
                closedDateFromValue.Text = "Any";
                data.ClosedDateRangeFrom = null;
                UpdateClosedDateClearButtons();
            };

            closedDateToClear.Click += (object sender, EventArgs e) =>
            {
                closedDateToValue.Text = "Any";
                data.ClosedDateRangeTo = null;
                UpdateClosedDateClearButtons();
            };

            UpdateClosedDateDisplay();
        }

        /// <summary>
        /// Pushes the bundle state into the views. A null recent index selects the first spinner
        /// entry.
        /// </summary>
        private void UpdateClosedDateDisplay()
        {
            closedDate.PopulateRadioGroupFromSettings();

            closedDateSpinner.Visibility = !data.ClosedDateViewRange ? ViewStates.Visible : ViewStates.Gone;
            closedDateSpinner.SetSelection(data.ClosedDateRecentIndex ?? default(int));

            closedDateRangeContainer.Visibility = data.ClosedDateViewRange ? ViewStates.Visible : ViewStates.Gone;
            closedDateFromValue.Text = data.ClosedDateRangeFrom != null ? data.ClosedDateRangeFrom.Value.ToShortDateString() : "Any";
            closedDateToValue.Text = data.ClosedDateRangeTo != null ? data.ClosedDateRangeTo.Value.ToShortDateString() : "Any";

            UpdateClosedDateClearButtons();
        }

        private void UpdateClosedDateClearButtons()
        {
            closedDateFromClear.Visibility = data.ClosedDateRangeFrom.HasValue ? ViewStates.Visible : ViewStates.Gone;
            closedDateToClear.Visibility = data.ClosedDateRangeTo.HasValue ? ViewStates.Visible : ViewStates.Gone;
        }

        public void SetDateRangeValue(DateTime value)
        {
            // Only the Kind is relabelled as Local. The clock value is not converted.
            value = DateTime.SpecifyKind(value, DateTimeKind.Local);

            if (showingDateRangeFrom)
            {
                data.ClosedDateRangeFrom = value;
                closedDateFromValue.Text = value.ToShortDateString();
            }
            else
            {
                data.ClosedDateRangeTo = value;
                closedDateToValue.Text = value.ToShortDateString();
            }

            UpdateClosedDateClearButtons();
        }

        /// <summary>
        /// The field is shown only when public records or closed listings are included. Hiding it
        /// clears both the bundle and the criteria dates at once, without waiting for Save.
        /// </summary>
        public void UpdateClosedDateVisibility()
        {
            var old = closedDateContainer.Visibility;

            closedDateContainer.Visibility = data.Settings.IncludeTransactionTypePublicRecords || data.Settings.IncludeListingStatusClosed
                ? ViewStates.Visible
                : ViewStates.Gone;

            // When the field is visible and stays visible, nothing changes, so the user's
            // closed-date choice is kept.
            var changed = old != closedDateContainer.Visibility;
            if (closedDateContainer.Visibility == ViewStates.Gone)
            {
                data.ClosedDateViewRange = false;
                data.ClosedDateRecentIndex = null;
                data.ClosedDateRangeFrom = data.ClosedDateRangeTo = null;

                criteria.ClosedDateFrom = criteria.ClosedDateTo = null;

                closedDateSpinner.SetSelection(default(int));
            }

            else if (changed)
            {
                // When the field first appears, the default comes from the user's duration
                // settings, preferring RecentlyClosedWithinDurationInDays. Example: 90 gives From
                // = today (UTC) minus 90 days and To = null, which PopulateClosedDateData then
                // maps to a matching recent option if one exists.
                var propertyStatusDurationSettings = AuthContext.PropertyStatusDurationSettings;
                var defaultRecentlyClosedWithinDays = propertyStatusDurationSettings.RecentlyClosedWithinDurationInDays ??
                                                      propertyStatusDurationSettings.DefaultRecentlyClosedWithinDays.Value;

                criteria.ClosedDateFrom = DateTime.UtcNow.Date.AddDays(defaultRecentlyClosedWithinDays * -1);
                criteria.ClosedDateTo = null;

                PopulateClosedDateData();
                UpdateClosedDateDisplay();
            }
        }

        /// <summary>
        /// Validation is delegated to the criteria. On failure, its message is shown in a dialog
        /// and false is returned.
        /// </summary>
        public bool IsValid()
        {
            string message;

            var valid = criteria.IsValid(out message);
            if (!valid)
                ApplicationContext.Activity.NotificationDialogBuilder().ValidationFailure(message);

            return valid;
        }

        public void Save()
        {
            // A null index compares as false, so it falls through to the later branches. Example:
            // an option whose Value is 30 sets From to UTC today minus 30 days and clears To.
            if (!data.ClosedDateViewRange && data.ClosedDateRecentIndex > 0)
            {
                var closedDateOptions = Constants.Search.Filters.DATE_RANGE_OPTIONS;
                var selectedOption = closedDateOptions[data.ClosedDateRecentIndex.Value];
                var daysInPast = selectedOption.Value;

                criteria.ClosedDateFrom = DateTime.UtcNow.Date.AddDays(daysInPast * -1);
                criteria.ClosedDateTo = null;
            }
            else if (data.ClosedDateViewRange)
            {
                criteria.ClosedDateFrom = data.ClosedDateRangeFrom;
                criteria.ClosedDateTo = data.ClosedDateRangeTo;
            }
            else
            {
                // Covers recent mode with index 0 or null, leaving no closed-date filter.
                criteria.ClosedDateFrom = criteria.ClosedDateTo = null;
            }
        }

        /// <summary>
        /// The existing handlers read the criteria field, so they act on the new object without
        /// being attached again. Visibility is recomputed before the closed-date views are
        /// refreshed.
        /// </summary>
        public void Reset(SearchCriteriaSettings criteria)
        {
            this.criteria = criteria;
            Create(false);
            UpdateClosedDateVisibility();
            UpdateClosedDateDisplay();
        }

        /// <summary>
        /// Raised only by the transaction-type, listing-status and distressed-status lists, not by
        /// property types or the closed-date field.
        /// </summary>
        protected void OnChanged()
        {
            if (Changed != null)
                Changed(this, new EventArgs());
        }
    }
}
