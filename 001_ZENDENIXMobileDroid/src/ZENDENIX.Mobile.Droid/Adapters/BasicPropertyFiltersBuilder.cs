/*
 * Builds the property search filter panel for residential or commercial mode and keeps it bound to
 * a SearchCriteriaSettings object. Create shows the containers needed for the current mode and
 * search type. It builds one slider wrapper per range field and, outside comp searches, radio
 * wrappers for beds and baths. Each wrapper reads and writes the criteria only through getter and
 * setter lambdas. In the criteria, zero means a bound is not set; sliders turn zero into the bar's
 * absolute bound for display and turn the absolute minimum back into zero. Save copies the control
 * state into the criteria, and Reset switches to another criteria object and saves the defaults
 * into it.
 */
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using Java.Lang;
using ZENDENIX.Mobile.Droid.Fragments;
using ZENDENIX.Mobile.Shared;
using ZENDENIX.Mobile.Shared.Sdk;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ZENDENIX.Mobile.Droid.Adapters
{
	/// <summary>
	/// Creates its controls when constructed. After that, callers use Update, Save, Reset and the
	/// per-range reset methods on the same instance.
	/// </summary>
	public class BasicPropertyFiltersBuilder
	{
		/// <summary>
		/// Root view for every FindViewById lookup, so all container ids must live under it.
		/// </summary>
		View layoutView;
		PropertyFilterFragmentBundle data;
		/// <summary>
		/// The getter and setter lambdas read this field each time they run, not a captured copy,
		/// so after Reset swaps it they work on the new object.
		/// </summary>
		SearchCriteriaSettings criteria;
		
		/// <summary>
		/// Rebuilt on every Create, so Save and Reset only reach the sliders made in the latest
		/// pass.
		/// </summary>
		List<BasicPropertyFilterSlider> sliders;
		/// <summary>
		/// Kept apart from the list so ResetPriceRange and ResetLeasePriceRange can reset one bar
		/// without touching the others.
		/// </summary>
		BasicPropertyFilterSlider priceRangeSlider;
		BasicPropertyFilterSlider leasePriceRangeSlider;

		/// <summary>
		/// Set only when the search is not a comp search; Save and Reset use null checks because
		/// these can still be null.
		/// </summary>
		BasicPropertyFilterRadio beds;
		BasicPropertyFilterRadio baths;
		
		/// <summary>
		/// Looked up and wired once; a non-null toggle means the handler and spinner adapter
		/// already exist.
		/// </summary>
		CustomToggleSwitch openHouseToggle;
		ViewGroup openHouseSpinnerContainer;
		Spinner openHouseSpinner;
		
		public BasicPropertyFiltersBuilder(View layoutView, PropertyFilterFragmentBundle data)
		{
			this.layoutView = layoutView;
			this.data = data;
			this.criteria = data.Settings;

			// Must run before Create: Setup reads the upper bounds, and an int.MaxValue left in
			// place would be kept as a real bound instead of being replaced by the bar maximum.
			UpdateCriteria();
			Create();
		}

		public void Create()
		{
			sliders = new List<BasicPropertyFilterSlider> { };
			// The mode is read from AuthContext on each Create, so Update after a mode switch
			// builds the other set of fields.
			if (AuthContext.PropertyMode == PropertyMode.Residential)
			{
				CreateResidentialFields();
			}
			else
			{
				CreateCommercialFields();
			}

			// Runs only after every slider exists. Each Setup hooks ValuesUpdated, writes defaults
			// into the criteria and moves the thumbs.
			sliders.ForEach(s => s.Setup());
		}

		public void Update(PropertyFilterFragmentBundle data)
		{
			this.data = data;
			this.criteria = data.Settings;

			// Hides the mode-specific containers in one chained assignment, so the next Create
			// pass shows only those it needs. The price and lease containers are not part of this
			// chain.
			layoutView.FindViewById<ViewGroup>(Resource.Id.FilterPropertySearchOpenHousesContainerGroup).Visibility = layoutView.FindViewById<View>(Resource.Id.FilterOpenhousedivider).Visibility = layoutView.FindViewById<ViewGroup>(Resource.Id.FilterPropertySearchBedsContainerGroup).Visibility = layoutView.FindViewById<ViewGroup>(Resource.Id.FilterPropertySearchBathContainerGroup).Visibility = layoutView.FindViewById<ViewGroup>(Resource.Id.FilterPropertySearchLivingAreaContainerGroup).Visibility = layoutView.FindViewById<ViewGroup>(Resource.Id.FilterPropertySearchBuildingSizeContainerGroup).Visibility = layoutView.FindViewById<ViewGroup>(Resource.Id.FilterPropertySearchLotSizeContainerGroup).Visibility = layoutView.FindViewById<ViewGroup>(Resource.Id.FilterPropertySearchUnitsContainerGroup).Visibility = layoutView.FindViewById<ViewGroup>(Resource.Id.FilterPropertySearchYearBuiltContainerGroup).Visibility = ViewStates.Gone;

			Create();
		}

		private void CreateResidentialFields()
		{
			CreateOpenHouseField();
			CreateBedsAndBathsFields();
			CreatePriceRangeFilters();
			CreateResidentialRanges();
		}

		void CreateOpenHouseField()
		{
			// Shown on every pass because Update hid it. A second pass only refreshes the values,
			// so no second CheckedChange handler is added.
			layoutView.FindViewById<ViewGroup>(Resource.Id.FilterPropertySearchOpenHousesContainerGroup).Visibility = layoutView.FindViewById<View>(Resource.Id.FilterOpenhousedivider).Visibility = ViewStates.Visible;
			if (openHouseToggle != null)
			{
				ResetOpenHouseField();
				return;
			}

			openHouseToggle = layoutView.FindViewById<CustomToggleSwitch>(Resource.Id.filter_openhouse_switch);

			openHouseSpinnerContainer = layoutView.FindViewById<ViewGroup>(Resource.Id.FilterPropertySearchOpenHousesContainer);

			openHouseSpinner = openHouseSpinnerContainer.FindViewById<Spinner>(Resource.Id.FilterPropertySearchOpenHousesSelectSpinner);

			// Only changes visibility. The open house dates are written to the criteria in Save,
			// not here.
			openHouseToggle.CheckedChange += (o, e) =>
			{
				openHouseSpinnerContainer.Visibility = openHouseToggle.Checked ? ViewStates.Visible : ViewStates.Gone;
			};

			var options = Constants.Search.Filters.OPEN_HOUSE_OPTIONS;
			// Save passes the spinner position to PopulateOpenHouseDateRange, so the order of
			// OPEN_HOUSE_OPTIONS must match what that method and GetOpenHouseDateRangeIndex
			// expect.
			var adapter = new KeyValuePairListSpinnerAdapter<int>(Android.Resource.Layout.SimpleSpinnerItem, Android.Resource.Layout.SimpleSpinnerDropDownItem, options, false);
			openHouseSpinner.Adapter = adapter;

			ResetOpenHouseField();
		}

		void ResetOpenHouseField()
		{
			if (openHouseToggle == null)
				return;

			// The toggle is on if either date bound is set, even when only one of them is.
			openHouseToggle.Checked = criteria.OpenHouseDateFrom.HasValue || criteria.OpenHouseDateTo.HasValue;
			openHouseSpinnerContainer.Visibility = openHouseToggle.Checked ? ViewStates.Visible : ViewStates.Gone;

			// The selection is set only when the toggle is on; otherwise the spinner keeps its
			// last position.
			if (openHouseToggle.Checked)
				openHouseSpinner.SetSelection(criteria.GetOpenHouseDateRangeIndex());
		}

		void CreateBedsAndBathsFields()
		{
			// Outside comp searches, beds and baths use radio groups that store only the lower
			// bound (the From value). Comp searches get two-bound range sliders instead.
			if (!data.IsCompSearch)
			{
				layoutView.FindViewById<ViewGroup>(Resource.Id.FilterPropertySearchBedsContainerGroup).Visibility = layoutView.FindViewById<ViewGroup>(Resource.Id.FilterPropertySearchBathContainerGroup).Visibility = ViewStates.Visible;

				// Option values 0 to 5 map to radio ids in order. For example, BedroomsFrom 3
				// checks the fourth option in the list, and 0 checks the first.
				beds = new BasicPropertyFilterRadio
				{
					RadioGroup = layoutView.FindViewById<RadioGroup>(Resource.Id.filter_bed_count_radio),
					Options = new List<BasicPropertyFilterRadioOption> {
					new BasicPropertyFilterRadioOption { ResourceId = Resource.Id.bed_count_any_radio, Value = 0 }, 
					new BasicPropertyFilterRadioOption { ResourceId = Resource.Id.bed_count_zero_radio, Value = 1 },
					new BasicPropertyFilterRadioOption { ResourceId = Resource.Id.bed_count_one_radio, Value = 2 },
					new BasicPropertyFilterRadioOption { ResourceId = Resource.Id.bed_count_two_radio, Value = 3 },
					new BasicPropertyFilterRadioOption { ResourceId = Resource.Id.bed_count_three_radio, Value = 4 },
					new BasicPropertyFilterRadioOption { ResourceId = Resource.Id.bed_count_four_radio, Value = 5 },
				},
					GetSetting = () => criteria.BedroomsFrom,
					SetSetting = value => criteria.BedroomsFrom = value
				};
				beds.PopulateRadioGroupFromSettings();

				// This reuses the bed radio ids. Check and CheckedRadioButtonId act within the
				// bath RadioGroup, so those ids must name buttons inside that group.
				baths = new BasicPropertyFilterRadio
				{
					RadioGroup = layoutView.FindViewById<RadioGroup>(Resource.Id.filter_bath_count_radio),
					Options = new List<BasicPropertyFilterRadioOption> {
					new BasicPropertyFilterRadioOption { ResourceId = Resource.Id.bed_count_any_radio, Value = 0 },
					new BasicPropertyFilterRadioOption { ResourceId = Resource.Id.bed_count_zero_radio, Value = 1 },
					new BasicPropertyFilterRadioOption { ResourceId = Resource.Id.bed_count_one_radio, Value = 2 },
					new BasicPropertyFilterRadioOption { ResourceId = Resource.Id.bed_count_two_radio, Value = 3 },
					new BasicPropertyFilterRadioOption { ResourceId = Resource.Id.bed_count_three_radio, Value = 4 },
					new BasicPropertyFilterRadioOption { ResourceId = Resource.Id.bed_count_four_radio, Value = 5 },
				},
					GetSetting = () => criteria.BathroomsFrom,
					SetSetting = value => criteria.BathroomsFrom = value
				};
				baths.PopulateRadioGroupFromSettings();
			}
			else
			{
				var bedContainer = layoutView.FindViewById<ViewGroup>(Resource.Id.FilterPropertySearchCompsToggleBedsContainer);
				var bedRangeBar = bedContainer.FindViewById<RangeSeekBar>(Resource.Id.range_bar);
				bedContainer.Visibility = ViewStates.Visible;
				bedContainer.FindViewById<TextView>(Resource.Id.rangebarLabel).Text = "Beds:";
				// Unlike the other bars, the lower bound here is 0, so the bottom position and an
				// unset setting are the same value.
				bedRangeBar.SetAbsoluteBounds(0, 5);
				sliders.Add(new BasicPropertyFilterSlider
				{
					Bar = bedRangeBar,
					ValueInterpolator = new RangeSeekBar.RigidStopValueInterpolator(SearchCriteriaSettings.DefaultBedBathFilterValueStops()),
					ValuesLabel = bedContainer.FindViewById<TextView>(Resource.Id.value_range),
					GetFromSetting = () => criteria.BedroomsFrom,
					GetToSetting = () => criteria.BedroomsTo,
					SetFromSetting = value => criteria.BedroomsFrom = value,
					SetToSetting = value => criteria.BedroomsTo = value,
					FormatType = value => value.ToString()
				});

				var bathContainer = layoutView.FindViewById<ViewGroup>(Resource.Id.FilterPropertySearchCompsToggleBathContainer);
				var bathRangeBar = bathContainer.FindViewById<RangeSeekBar>(Resource.Id.range_bar);
				bathContainer.Visibility = ViewStates.Visible;
				bathContainer.FindViewById<TextView>(Resource.Id.rangebarLabel).Text = "Baths:";
				bathRangeBar.SetAbsoluteBounds(0, 5);
				sliders.Add(new BasicPropertyFilterSlider
				{
					Bar = bathRangeBar,
					ValueInterpolator = new RangeSeekBar.RigidStopValueInterpolator(SearchCriteriaSettings.DefaultBedBathFilterValueStops()),
					ValuesLabel = bathContainer.FindViewById<TextView>(Resource.Id.value_range),
					GetFromSetting = () => criteria.BathroomsFrom,
					GetToSetting = () => criteria.BathroomsTo,
					SetFromSetting = value => criteria.BathroomsFrom = value,
					SetToSetting = value => criteria.BathroomsTo = value,
					FormatType = value => value.ToString()
				});
			}
		}

		void CreateResidentialRanges()
		{
			var livingAreaContainer = layoutView.FindViewById<ViewGroup>(Resource.Id.FilterPropertySearchLivingAreaContainerGroup);
			var livingAreaRangeBar = livingAreaContainer.FindViewById<RangeSeekBar>(Resource.Id.range_bar);
			livingAreaContainer.Visibility = ViewStates.Visible;
			livingAreaContainer.FindViewById<TextView>(Resource.Id.rangebarLabel).Text = "Living Area:";
			// The bar reaches one step past 10000. That extra top position stands for no upper
			// limit and is written back as 0 while dragging.
			livingAreaRangeBar.SetAbsoluteBounds(1, 10001);
			sliders.Add(new BasicPropertyFilterSlider
			{
				Bar = livingAreaRangeBar,
				ValueInterpolator = new RangeSeekBar.RigidStopValueInterpolator(SearchCriteriaSettings.DefaultLivingAreaFilterValueStops()),
				ValuesLabel = livingAreaContainer.FindViewById<TextView>(Resource.Id.value_range),
				GetFromSetting = () => criteria.LivingAreaInSqFtFrom,
				GetToSetting = () => criteria.LivingAreaInSqFtTo,
				SetFromSetting = (value) => criteria.LivingAreaInSqFtFrom = value,
				SetToSetting = (value) => criteria.LivingAreaInSqFtTo = value,
				FormatType = value => {
                    // The top position has no meaning of its own, so it is formatted as the value
                    // one below it. For example, 10001 is shown as the label for 10000.
                    if (value == livingAreaRangeBar.AbsoluteMaxValue)
                        value--;

                    // Casting to the enum and calling ToString gives the member name when the
                    // value matches a defined member; otherwise it gives the plain number.
                    return ((SearchFilterLivingAreaAmount)value).ToString();
				},
				AppendLabel = " sqft"
			});

			// Lot size, units and year built appear in both modes; only the units bounds and stops
			// depend on the mode.
			CreateLotSizeRange();
			CreateUnitsRange(isResidential: true);
			CreateYearBuiltRange();
		}

		void CreateCommercialFields()
		{
			CreatePriceRangeFilters();
			CreateCommercialRanges();
		}

		void CreateCommercialRanges()
		{
			var buildingSizeContainer = layoutView.FindViewById<ViewGroup>(Resource.Id.FilterPropertySearchBuildingSizeContainerGroup);
			var buildingSizeRangeBar = buildingSizeContainer.FindViewById<RangeSeekBar>(Resource.Id.range_bar);
			buildingSizeContainer.Visibility = ViewStates.Visible;
			buildingSizeContainer.FindViewById<TextView>(Resource.Id.rangebarLabel).Text = "Building Size:";
			// Same pattern as living area with a top of 100001. Formatting reuses the living area
			// enum.
			buildingSizeRangeBar.SetAbsoluteBounds(1, 100001);
			sliders.Add(new BasicPropertyFilterSlider
			{
				Bar = buildingSizeRangeBar,
				ValueInterpolator = new RangeSeekBar.RigidStopValueInterpolator(SearchCriteriaSettings.DefaultBuildingSizeFilterValueStops()),
				ValuesLabel = buildingSizeContainer.FindViewById<TextView>(Resource.Id.value_range),
				GetFromSetting = () => criteria.BuildingSizeInSqFtFrom,
				GetToSetting = () => criteria.BuildingSizeInSqFtTo,
				SetFromSetting = (value) => criteria.BuildingSizeInSqFtFrom = value,
				SetToSetting = (value) => criteria.BuildingSizeInSqFtTo = value,
				FormatType = value => {
					if (value == buildingSizeRangeBar.AbsoluteMaxValue)
						value--;

					return ((SearchFilterLivingAreaAmount)value).ToString();
				},
				AppendLabel = " sqft"
			});

			CreateLotSizeRange();
			CreateUnitsRange(isResidential: false);
			CreateYearBuiltRange();
		}

		void UpdateCriteria()
		{
			// An upper bound of int.MaxValue is turned into 0, the "no bound" value here, so
			// sliders show it at the bar maximum.
			if (criteria.PriceTo == int.MaxValue)
				criteria.PriceTo = 0;

			if (criteria.LeasePriceTo == int.MaxValue)
				criteria.LeasePriceTo = 0;
		}

		void CreatePriceRangeFilters()
		{
			var isResidential = AuthContext.PropertyMode == PropertyMode.Residential;

			var priceCotnainer = layoutView.FindViewById<ViewGroup>(Resource.Id.FilterPropertySearchPriceContainerGroup);
			var priceRangeBar = priceCotnainer.FindViewById<RangeSeekBar>(Resource.Id.range_bar);
			priceCotnainer.FindViewById<TextView>(Resource.Id.rangebarLabel).Text = "Price:";
			// Residential tops out at 3000001 and commercial at 50000001; in each case the extra 1
			// is the "no limit" position.
			priceRangeBar.SetAbsoluteBounds(1, isResidential ? 3000001 : 50000001);
			// The assignment inside Add keeps the reference that ResetPriceRange needs.
			sliders.Add(priceRangeSlider = new BasicPropertyFilterSlider
			{
				Bar = priceRangeBar,

				ValueInterpolator = new RangeSeekBar.RigidStopValueInterpolator(isResidential
				? SearchCriteriaSettings.DefaultResidentialPriceFilterValueStops()
				: SearchCriteriaSettings.DefaultCommercialPriceFilterValueStops()),

				ValuesLabel = priceCotnainer.FindViewById<TextView>(Resource.Id.value_range),
				GetFromSetting = () => criteria.PriceFrom,
				GetToSetting = () => criteria.PriceTo,
				SetFromSetting = (value) => criteria.PriceFrom = value,
				SetToSetting = (value) => criteria.PriceTo = value,
				FormatType = value => {
					if (value == priceRangeBar.AbsoluteMaxValue)
						value--;
					return ((SearchFilterPriceAmount)value).ToString();
				}
			});

			var leaseContainer = layoutView.FindViewById<ViewGroup>(Resource.Id.FilterPropertySearchLeasePriceContainerGroup);
			var leasePriceRangeBar = leaseContainer.FindViewById<RangeSeekBar>(Resource.Id.range_bar);
			// Residential gets a leading space instead of "Monthly ".
			leaseContainer.FindViewById<TextView>(Resource.Id.rangebarLabel).Text = (isResidential ? " " : "Monthly ") + "Lease Price:";
			leasePriceRangeBar.SetAbsoluteBounds(1, 10001);
			sliders.Add(leasePriceRangeSlider = new BasicPropertyFilterSlider
			{
				Bar = leasePriceRangeBar,
				ValueInterpolator = new RangeSeekBar.RigidStopValueInterpolator(SearchCriteriaSettings.DefaultLeasePriceFilterValueStops()),
				ValuesLabel = leaseContainer.FindViewById<TextView>(Resource.Id.value_range),
				GetFromSetting = () => criteria.LeasePriceFrom,
				GetToSetting = () => criteria.LeasePriceTo,
				SetFromSetting = (value) => criteria.LeasePriceFrom = value,
				SetToSetting = (value) => criteria.LeasePriceTo = value,
				FormatType = value => {
					if (value == leasePriceRangeBar.AbsoluteMaxValue)
						value--;

					return ((SearchFilterPriceAmount)value).ToString();
				}
			});
		}

		void CreateLotSizeRange()
		{
			var container = layoutView.FindViewById<ViewGroup>(Resource.Id.FilterPropertySearchLotSizeContainerGroup);
			var rangeBar = container.FindViewById<RangeSeekBar>(Resource.Id.range_bar);
			container.Visibility = ViewStates.Visible;
			container.FindViewById<TextView>(Resource.Id.rangebarLabel).Text = "Lot Size:";
			// The getters cast the lot size settings to int, and the setters assign the int back.
			rangeBar.SetAbsoluteBounds(1, 4356001);
			sliders.Add(new BasicPropertyFilterSlider
			{
				Bar = rangeBar,
				ValueInterpolator = new RangeSeekBar.RigidStopValueInterpolator(SearchCriteriaSettings.DefaultLotSizeFilterValueStops()),
				ValuesLabel = container.FindViewById<TextView>(Resource.Id.value_range),
				GetFromSetting = () => (int)criteria.LotSizeInSqFtFrom,
				GetToSetting = () => (int)criteria.LotSizeInSqFtTo,
				SetFromSetting = (value) => criteria.LotSizeInSqFtFrom = value,
				SetToSetting = (value) => criteria.LotSizeInSqFtTo = value,
				FormatType = value => {
					if (value == rangeBar.AbsoluteMaxValue)
						value--;

					return ((SearchFilterLotSizeAmount)value).ToString();
				}
			});
		}

		void CreateUnitsRange(bool isResidential)
		{
			var container = layoutView.FindViewById<ViewGroup>(Resource.Id.FilterPropertySearchUnitsContainerGroup);
			var rangeBar = container.FindViewById<RangeSeekBar>(Resource.Id.range_bar);
			container.Visibility = ViewStates.Visible;
			container.FindViewById<TextView>(Resource.Id.rangebarLabel).Text = "Units:";
			// Residential units run from 1 to 11 and commercial units from 1 to 251; the top value
			// in each is the "no limit" position.
			if (isResidential)
				rangeBar.SetAbsoluteBounds(1, 11);
			else
				rangeBar.SetAbsoluteBounds(1, 251);
			sliders.Add(new BasicPropertyFilterSlider
			{
				Bar = rangeBar,
				ValueInterpolator = new RangeSeekBar.RigidStopValueInterpolator(isResidential ? SearchCriteriaSettings.DefaultResidentialUnitFilterValueStops() : SearchCriteriaSettings.DefaultCommercialUnitFilterValueStops()),
				ValuesLabel = container.FindViewById<TextView>(Resource.Id.value_range),
				GetFromSetting = () => criteria.UnitsFrom,
				GetToSetting = () => criteria.UnitsTo,
				SetFromSetting = (value) => criteria.UnitsFrom = value,
				SetToSetting = (value) => criteria.UnitsTo = value,
				FormatType = value => {
					if (value == rangeBar.AbsoluteMaxValue)
						value--;

					return value.ToString();
				}
			});
		}

		void CreateYearBuiltRange()
		{
			var container = layoutView.FindViewById<ViewGroup>(Resource.Id.FilterPropertySearchYearBuiltContainerGroup);
			var rangeBar = container.FindViewById<RangeSeekBar>(Resource.Id.range_bar);
			container.Visibility = ViewStates.Visible;
			container.FindViewById<TextView>(Resource.Id.rangebarLabel).Text = "Year Built:";
			// The upper bound comes from a shared constant, so it is the position that reads as no
			// upper limit.
			rangeBar.SetAbsoluteBounds(1, PropertySearchCriteriaUtilities.MAX_YEAR_BUILT);
			sliders.Add(new BasicPropertyFilterSlider
			{
				Bar = rangeBar,
				ValueInterpolator = new RangeSeekBar.RigidStopValueInterpolator(SearchCriteriaSettings.DefaultYearBuiltValueStops()),
				ValuesLabel = container.FindViewById<TextView>(Resource.Id.value_range),
				GetFromSetting = () => criteria.YearBuiltFrom,
				GetToSetting = () => criteria.YearBuiltTo,
				SetFromSetting = (value) => criteria.YearBuiltFrom = value,
				SetToSetting = (value) => criteria.YearBuiltTo = value,
				FormatType = value => {
					if (value == rangeBar.AbsoluteMaxValue)
						value--;

					return value.ToString();
				}
			});
		}

		/// <summary>
		/// Writes the radio groups, then the open house dates, then every slider. Each radio group
		/// expects a checked button whose id is among its Options, because First finds no match
		/// otherwise.
		/// </summary>
		public void Save()
		{
			if (!data.IsCompSearch)
			{
				beds?.PopulateSettingsFromRadioGroup();
				baths?.PopulateSettingsFromRadioGroup();
			}

			// In commercial mode the toggle was never created, so this reads as false and the open
			// house dates are cleared.
			if (openHouseToggle?.Checked ?? false)
			{
				criteria.PopulateOpenHouseDateRange(openHouseSpinner.SelectedItemPosition);
			}
			else
			{
				criteria.OpenHouseDateFrom = criteria.OpenHouseDateTo = null;
			}

			// A slider at its minimum writes 0 as the lower bound. The upper bound is written as
			// the raw thumb value, so a thumb at the top stores the bar maximum, not 0.
			sliders?.ForEach(s => s.PopulateSettingsFromSlider());
		}

		/// <summary>
		/// Only the criteria are replaced; data is kept, so IsCompSearch still comes from the last
		/// bundle. For example, PriceTo int.MaxValue becomes 0, then the bar maximum 3000001, and
		/// Save then writes 3000001 into the new criteria.
		/// </summary>
		public void Reset(SearchCriteriaSettings criteria)
		{
			this.criteria = criteria;

			if (!data.IsCompSearch)
			{
				beds?.PopulateRadioGroupFromSettings();
				baths?.PopulateRadioGroupFromSettings();
			}

			UpdateCriteria();
			ResetOpenHouseField();
			sliders.ForEach(s => s.SetDefaultsForEmptyValues());
			Save();
		}

		/// <summary>
		/// Zeroing both bounds lets SetDefaultsForEmptyValues replace them with the bar's absolute
		/// bounds and move both thumbs to the ends.
		/// </summary>
		public void ResetPriceRange()
		{
			criteria.PriceFrom = criteria.PriceTo = 0;
			priceRangeSlider.SetDefaultsForEmptyValues();
		}

		public void ResetLeasePriceRange()
		{
			criteria.LeasePriceFrom = criteria.LeasePriceTo = 0;
			leasePriceRangeSlider.SetDefaultsForEmptyValues();
		}
	}

	/// <summary>
	/// Links one RangeSeekBar to a pair of int settings through delegates. It turns 0 into the
	/// bar's absolute bounds for display and keeps the value label in sync.
	/// </summary>
	class BasicPropertyFilterSlider
	{
		public RangeSeekBar Bar { get; set; }
		public RangeSeekBar.IValueInterpolator ValueInterpolator { get; set; }
		public TextView ValuesLabel { get; set; }
		public Func<int> GetFromSetting { get; set; }
		public Action<int> SetFromSetting { get; set; }
		public Func<int> GetToSetting { get; set; }
		public Action<int> SetToSetting { get; set; }
		/// <summary>
		/// A snapshot taken on each PopulateSliderFromSettings call; ResetToOriginal restores it.
		/// </summary>
		public int OriginalFromSetting { get; set; }
		public int OriginalToSetting { get; set; }
		public Func<int, string> FormatType { get; set; }
		/// <summary>
		/// Null for most sliders; string concatenation treats null as empty, so nothing is
		/// appended.
		/// </summary>
		public string AppendLabel { get; set; }

		public void Setup()
		{
			// Set before any thumb is positioned so that selected values snap to the stops.
			Bar.ValueInterpolator = ValueInterpolator;
			// Writes to the criteria on every thumb move, so the criteria change before Save is
			// called.
			Bar.ValuesUpdated += (sender, e) => {
				// set to zero in settings if the slider is set to the minimum
				var from = e.MinimumValue != Bar.AbsoluteMinValue ? (int)e.MinimumValue : (int)Bar.AbsoluteMinValue;
				if (from == Bar.AbsoluteMinValue)
					from = 0;

				SetFromSetting(from);

				// set to zero in settings if the slider is set to the maximum
				var to = e.MaximumValue != Bar.AbsoluteMaxValue ? (int)e.MaximumValue : (int)Bar.AbsoluteMaxValue;
				// During a drag, a thumb at the top stores 0. Save instead stores the raw maximum.
				if (to == Bar.AbsoluteMaxValue)
					to = 0;

				SetToSetting(to);

				// Uses the zeroed values, so an unset bound reads as missing in the label.
				UpdateValueLabels(from, to);
			};

			SetDefaultsForEmptyValues();
		}

		/// <summary>
		/// A non-zero setting is kept and a zero is replaced by the matching absolute bound. For
		/// example, PriceFrom 0 and PriceTo 500000 become 1 and 500000.
		/// </summary>
		public void SetDefaultsForEmptyValues()
		{
			var fromSetting = GetFromSetting();
			SetFromSetting(fromSetting != 0 ? fromSetting : (int)Bar.AbsoluteMinValue);

			var toSetting = GetToSetting();
			SetToSetting(toSetting != 0 ? toSetting : (int)Bar.AbsoluteMaxValue);

			PopulateSliderFromSettings();
		}

		/// <summary>
		/// Also records the snapshot that ResetToOriginal uses, so every call resets the "original"
		/// values.
		/// </summary>
		public void PopulateSliderFromSettings()
		{
			var from = GetFromSetting();
			var to = GetToSetting();

			Bar.SelectedMinValue = from;
			Bar.SelectedMaxValue = to;

			UpdateValueLabels(from, to);

			OriginalFromSetting = from;
			OriginalToSetting = to;
		}

		/// <summary>
		/// Called from Save, after any live updates from ValuesUpdated.
		/// </summary>
		public void PopulateSettingsFromSlider()
		{
			// set to zero in settings if the user sets the min to the lowest amount
			SetFromSetting(Bar.SelectedMinValue == Bar.AbsoluteMinValue ? 0 : (int)Bar.SelectedMinValue);

			// no need to set to 0, since we don't want to display this value unless they move the slider.
			SetToSetting((int)Bar.SelectedMaxValue);
		}

		/// <summary>
		/// Each FormatType call steps the bar maximum down by one before formatting.
		/// </summary>
		void UpdateValueLabels(int fromValue, int toValue)
		{
			var fromValueFormatted = FormatType(fromValue);
			var toValueFormatted = FormatType(toValue);

			// A lower bound at 0 or at the bar minimum counts as missing. An upper bound at 0, the
			// minimum or the maximum counts as missing.
			var useFromValue = fromValue > Bar.AbsoluteMinValue && fromValue != 0;
			var useToValue = toValue > Bar.AbsoluteMinValue && toValue != Bar.AbsoluteMaxValue && toValue != 0;

			// Both bounds missing gives "Any". With only the lower bound, the label reads "X+";
			// with only the upper, "< Y"; if the two are equal, a single value; otherwise "X - Y".
			// The suffix is added in each case.
			if (!useFromValue && !useToValue)
				ValuesLabel.Text = "Any";
			else if (useFromValue && !useToValue)
				ValuesLabel.TextFormatted = HtmlExtensions.ToHtml(fromValueFormatted + "+" + AppendLabel);
			else if (!useFromValue && useToValue)
				ValuesLabel.TextFormatted = HtmlExtensions.ToHtml("< " + toValueFormatted + AppendLabel);
			else if (fromValue == toValue)
				ValuesLabel.TextFormatted = HtmlExtensions.ToHtml(fromValueFormatted + AppendLabel);
			else
				ValuesLabel.TextFormatted = HtmlExtensions.ToHtml(fromValueFormatted + " - " + toValueFormatted + AppendLabel);
		}

		/// <summary>
		/// Restores the snapshot into the criteria and the bar. PopulateSliderFromSettings then
		/// records it again as the original.
		/// </summary>
		public void ResetToOriginal()
		{
			SetFromSetting(OriginalFromSetting);
			SetToSetting(OriginalToSetting);
			PopulateSliderFromSettings();
		}

		/// <summary>
		/// True when each bound is either 0 or its absolute bound, so values left from the defaults
		/// and values that were never set both count as default.
		/// </summary>
		public bool HasDefaultValues {
			get {
				var fromValue = GetFromSetting();
				var toValue = GetToSetting();
				return (fromValue == 0 || fromValue == Bar.AbsoluteMinValue) &&
					   (toValue == 0 || toValue == Bar.AbsoluteMaxValue);
			}
		}
	}

	/// <summary>
	/// Links a RadioGroup to a single int setting through delegates, matching buttons to values
	/// through Options.
	/// </summary>
	class BasicPropertyFilterRadio
	{
		public RadioGroup RadioGroup { get; set; }
		public List<BasicPropertyFilterRadioOption> Options { get; set; }
		public Func<int> GetSetting { get; set; }
		public Action<int> SetSetting { get; set; }
		public int OriginalSetting { get; set; }

		public void PopulateRadioGroupFromSettings()
		{
			// GetSetting is called once per option checked. If no option matches, say a value of
			// 7, the group is left as is and OriginalSetting is not updated.
			var option = Options.FirstOrDefault(o => o.Value == GetSetting());
			if (option != null)
			{
				RadioGroup.Check(option.ResourceId);
				OriginalSetting = option.Value;
			}
		}

		public void PopulateSettingsFromRadioGroup()
		{
			var option = Options.First(o => o.ResourceId == RadioGroup.CheckedRadioButtonId);
			SetSetting(option.Value);
		}

		/// <summary>
		/// Restores the remembered value and checks its button again.
		/// </summary>
		public void ResetToOriginal()
		{
			SetSetting(OriginalSetting);
			PopulateRadioGroupFromSettings();
		}
	}

	/// <summary>
	/// Pairs a radio button id with the setting value stored when that button is checked.
	/// </summary>
	class BasicPropertyFilterRadioOption
	{
		public int ResourceId { get; set; }
		public int Value { get; set; }
	}
}
