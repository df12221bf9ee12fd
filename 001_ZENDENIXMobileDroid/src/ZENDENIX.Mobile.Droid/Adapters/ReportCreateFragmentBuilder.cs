/*
 * Fills in the header, wizard-step strip and navigation buttons of a report-creation screen from
 * the shared report state and the step arguments, and wires button clicks to the three callbacks
 * given at construction. A caller uses SetupHeader, which picks the school header or the property
 * header and then refreshes the step strip, and SetupNavigationEvents to hook up back and next.
 * The school header is chosen only when a school is selected and the active step index is past 1;
 * otherwise a non-null property drives the header. Tablets get extra property details and a label
 * for every step, while phones get a single active-step label.
 */
using System;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using Microsoft.Extensions.DependencyInjection;
using ZENDENIX.Mobile.Droid.Fragments;
using ZENDENIX.Mobile.Shared;
using ZENDENIX.Mobile.Shared.Sdk;

namespace ZENDENIX.Mobile.Droid.Adapters
{
    public class ReportCreateFragmentBuilder
    {
        /// <summary>
        /// Callback run when the left navigation button is clicked.
        /// </summary>
        private readonly Action back;
        /// <summary>
        /// Callback run when the unselect-school button in the school header is clicked.
        /// </summary>
        private readonly Action backToStart;
        /// <summary>
        /// Shared bundle whose State supplies the selected school and the property shown in the
        /// header.
        /// </summary>
        private readonly ReportCreateFragmentBundle data;
        private readonly Action next;
        private BasicFactsBuilder basicFactsBuilder;

        public ReportCreateFragmentBuilder(ReportCreateFragmentBundle data, Action next, Action back, Action backToStart)
        {
            this.data = data;
            this.next = next;
            this.back = back;
            this.backToStart = backToStart;
        }

        /// <summary>
        /// Only one header is filled per call. With a selected school and ActiveStepIndex of 2 or
        /// more, the school header is used even if a property is also set. At index 0 or 1 the
        /// property header is used if a property is present, and with neither set the header is
        /// left untouched. The step strip is updated in every case.
        /// </summary>
        public void SetupHeader(View layoutView, ReportWizardStepArgs args)
        {
            if (data.State.SelectedSchool != null && args.ActiveStepIndex > 1)
            {
                UpdateSchoolHeader(layoutView);
            }
            else if (data.State.Property != null)
            {
                UpdatePropertyHeader(layoutView);
            }

            UpdateSteps(layoutView, args);
        }

        private void UpdateSchoolHeader(View layoutView)
        {
            var headerView = layoutView.FindViewById<View>(Resource.Id.header_school_item_view);
            headerView.FindViewById<TextView>(Resource.Id.school_name_view).Text = data.State.SelectedSchool.SchoolName;
            // The unselect button and its "or" label share one visibility value: hidden on
            // tablets, shown on phones.
            layoutView.FindViewById<Button>(Resource.Id.unselect_school_button).Visibility =
                layoutView.FindViewById<View>(Resource.Id.or_label_school).Visibility =
                    ScreenHelper.IsTablet ? ViewStates.Gone : ViewStates.Visible;
            layoutView.FindViewById<Button>(Resource.Id.unselect_school_button).Click += (sender, e) => backToStart();
            headerView.Visibility = ViewStates.Visible;
        }

        private void UpdatePropertyHeader(View layoutView)
        {
            var property = data.State.Property;
            // The three in-school tag types get a status icon three times the base width, and any
            // other tag keeps the base width; if the dimension resolves to 20 pixels, those tags
            // get 60 and the rest get 20.
            var isLargerIcons = property.FeaturedTagType == FeaturedTagType.InSchoolPrimarySchool ||
                                property.FeaturedTagType == FeaturedTagType.InSchoolBoundary ||
                                property.FeaturedTagType == FeaturedTagType.InSchoolHighSchool;
            var headerView = layoutView.FindViewById<View>(Resource.Id.header_property_item_view);
            headerView.FindViewById<TextView>(Resource.Id.property_address_view).Text = property.StreetAddress;
            headerView.FindViewById<TextView>(Resource.Id.property_city_state_view).Text = property.CityStateZip;
            headerView.FindViewById<CachedImageView>(Resource.Id.property_status_icon_view)
                .SetImageResource(property.PropertyStatusIcon.ToMapIconResource());
            // GetDimension returns a float in pixels, so the product is converted with
            // Convert.ToInt32 before it becomes the layout width.
            var iconSizeIncrease = ApplicationContext.Activity.Resources.GetDimension(Resource.Dimension.property_status_icon_size);
            headerView.FindViewById<CachedImageView>(Resource.Id.property_status_icon_view).LayoutParameters.Width =
                Convert.ToInt32(iconSizeIncrease * (isLargerIcons ? 3 : 1));

            // Thumbnail, status, price and stats are filled only on tablets; phones show just the
            // address, the city line and the status icon.
            if (ScreenHelper.IsTablet)
            {
                headerView.FindViewById<CachedImageView>(Resource.Id.property_thumbnail_view)
                    .SetUrl(property.ThumbnailPhotoUrl, 2131165460);
                headerView.FindViewById<TextView>(Resource.Id.property_status_view).Text = property.StatusAsString;

                var priceLayout = headerView.FindViewById<ViewGroup>(Resource.Id.property_price_layout);
                // A null or empty PrimaryPrice hides the whole price block and skips all the price
                // formatting inside it.
                var hasPrice = !string.IsNullOrEmpty(property.PrimaryPrice);
                if (hasPrice)
                {
                    priceLayout.FindViewById<TextView>(Resource.Id.property_price_view).Text = property.PrimaryPrice.FormatPrice();
                    // The per-size figure needs a PricePerSize above zero and a non-null size
                    // type, and a null or 0 value hides both its label and its value; a value of
                    // 250 renders as "$250/" followed by the formatted size type.
                    var hasPriceDisclosure = property.PricePerSize is > 0 && property.PricePerSizeType != null;
                    priceLayout.FindViewById<View>(Resource.Id.property_price_size_label).Visibility =
                        priceLayout.FindViewById<TextView>(Resource.Id.property_price_size_view).Visibility = hasPriceDisclosure
                            ? ViewStates.Visible
                            : ViewStates.Gone;
                    if (hasPriceDisclosure)
                    {
                        priceLayout.FindViewById<TextView>(Resource.Id.property_price_size_view).Text =
                            string.Format("${0}/{1}", property.PricePerSize, property.PricePerSizeType.FormatPricePerSizeType());
                    }

                    // The suffix label and view are shown only when PrimaryPriceSuffix is
                    // non-empty.
                    priceLayout.FindViewById<View>(Resource.Id.property_price_suffix_label).Visibility =
                        priceLayout.FindViewById<TextView>(Resource.Id.property_price_suffix_view).Visibility =
                            string.IsNullOrEmpty(property.PrimaryPriceSuffix) ? ViewStates.Gone : ViewStates.Visible;
                    priceLayout.FindViewById<TextView>(Resource.Id.property_price_suffix_view).Text = property.PrimaryPriceSuffix.FormatPriceSuffix();
                }

                priceLayout.Visibility = hasPrice ? ViewStates.Visible : ViewStates.Gone;
                headerView.FindViewById<TextView>(Resource.Id.property_stats_view).TextFormatted = property.GetStats().ToHtml();
            }

            headerView.Visibility = ViewStates.Visible;
        }

        /// <summary>
        /// Asks the basic facts builder to repopulate; while no builder is held, the call does
        /// nothing.
        /// </summary>
        public void UpdateHeader()
        {
            if (basicFactsBuilder != null)
            {
                basicFactsBuilder.Populate();
            }
        }

        private void UpdateSteps(View layoutView, ReportWizardStepArgs args)
        {
            // At ActiveStepIndex 0 or below the wizard layout is left as it was. From index 1 on,
            // the code scrolls to the active step, shows each of the five step containers
            // according to TotalSteps, fills the labels and then makes the whole wizard layout
            // visible.
            if (args.ActiveStepIndex > 0)
            {
                // scroll to the active step
                layoutView.UpdateActiveStep(args.ActiveStepIndex);

                // set visible/invisible
                layoutView.FindViewById<ViewGroup>(Resource.Id.wizard_wiz_step_1_layout).Visibility =
                    args.Step1IsVisible ? ViewStates.Visible : ViewStates.Gone;
                layoutView.FindViewById<ViewGroup>(Resource.Id.wizard_wiz_step_2_layout).Visibility =
                    args.Step2IsVisible ? ViewStates.Visible : ViewStates.Gone;
                layoutView.FindViewById<ViewGroup>(Resource.Id.wizard_wiz_step_3_layout).Visibility =
                    args.Step3IsVisible ? ViewStates.Visible : ViewStates.Gone;
                layoutView.FindViewById<ViewGroup>(Resource.Id.wizard_wiz_step_4_layout).Visibility =
                    args.Step4IsVisible ? ViewStates.Visible : ViewStates.Gone;
                layoutView.FindViewById<ViewGroup>(Resource.Id.wizard_wiz_step_5_layout).Visibility =
                    args.Step5IsVisible ? ViewStates.Visible : ViewStates.Gone;

                // Phones show one label holding the active step's title. Tablets fill all five
                // step labels, each shown according to its StepNTextIsVisible rule: in portrait
                // only the active step's label shows, and in landscape all show except at step 1,
                // where only the first one does.
                if (!ScreenHelper.IsTablet)
                {
                    layoutView.FindViewById<TextView>(Resource.Id.wizard_wiz_step_active_text_view).Text = args.ActiveStep;
                }
                else
                {
                    // populate in-text
                    layoutView.FindViewById<TextView>(Resource.Id.wizard_wiz_step_1_text_view).Text = args.Step1;
                    layoutView.FindViewById<TextView>(Resource.Id.wizard_wiz_step_1_text_view).Visibility =
                        args.Step1TextIsVisible ? ViewStates.Visible : ViewStates.Gone;
                    layoutView.FindViewById<TextView>(Resource.Id.wizard_wiz_step_2_text_view).Text = args.Step2;
                    layoutView.FindViewById<TextView>(Resource.Id.wizard_wiz_step_2_text_view).Visibility =
                        args.Step2TextIsVisible ? ViewStates.Visible : ViewStates.Gone;
                    layoutView.FindViewById<TextView>(Resource.Id.wizard_wiz_step_3_text_view).Text = args.Step3;
                    layoutView.FindViewById<TextView>(Resource.Id.wizard_wiz_step_3_text_view).Visibility =
                        args.Step3TextIsVisible ? ViewStates.Visible : ViewStates.Gone;
                    layoutView.FindViewById<TextView>(Resource.Id.wizard_wiz_step_4_text_view).Text = args.Step4;
                    layoutView.FindViewById<TextView>(Resource.Id.wizard_wiz_step_4_text_view).Visibility =
                        args.Step4TextIsVisible ? ViewStates.Visible : ViewStates.Gone;
                    layoutView.FindViewById<TextView>(Resource.Id.wizard_wiz_step_5_text_view).Text = args.Step5;
                    layoutView.FindViewById<TextView>(Resource.Id.wizard_wiz_step_5_text_view).Visibility =
                        args.Step5TextIsVisible ? ViewStates.Visible : ViewStates.Gone;
                }

                layoutView.FindViewById<ViewGroup>(Resource.Id.wizard_layout).Visibility = ViewStates.Visible;
            }
        }

        /// <summary>
        /// Either navigation button may be absent from the layout, and a missing one is skipped.
        /// The layout view is made visible after wiring whether or not any button was found.
        /// </summary>
        public void SetupNavigationEvents(View layoutView)
        {
            var backButton = layoutView.FindViewById<Button>(Resource.Id.left_nav_button);
            var nextButton = layoutView.FindViewById<Button>(Resource.Id.right_nav_button);
            if (backButton != null)
            {
                backButton.Click += (sender, e) => back();
            }

            if (nextButton != null)
            {
                nextButton.Click += (sender, e) => next();
            }

            layoutView.Visibility = ViewStates.Visible;
        }
    }
}
