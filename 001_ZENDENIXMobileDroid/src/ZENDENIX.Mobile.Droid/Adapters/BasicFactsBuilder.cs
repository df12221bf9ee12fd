/*
 * Fills a property header view with status, suite, prices, estimated-value details, stats and
 * bullet lines, and wires its buttons to open web pages or an information screen. A builder wraps
 * one header view, and a Build method then calls Populate, which reads the current property and
 * header details from the bundle. On tablets the main builder creates a second builder over a
 * separate overlay view, shows or hides that overlay as the list scrolls, and mirrors
 * estimate-details toggling through overlayBuilder and parentBuilder. Photo work goes to a
 * PhotoBuilder when the header contains a photo view. Dispose tears down the photo builder and the
 * overlay builder.
 */
using System;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.Graphics;
using Android.Views;
using ZENDENIX.Mobile.Droid.Activities;
using ZENDENIX.Mobile.Droid.Fragments;
using ZENDENIX.Mobile.Shared;
using ZENDENIX.Mobile.Shared.Sdk;
using Exception = System.Exception;
using Math = System.Math;
using Android.Widget;

namespace ZENDENIX.Mobile.Droid.Adapters
{
    /// <summary>
    /// On tablets builders come in pairs: the main builder holds the overlay builder, and the
    /// overlay builder points back through parentBuilder. On phones neither link is set.
    /// </summary>
    public class BasicFactsBuilder
    {
        /// <summary>
        /// The overlay builder receives this same bundle, so Update here changes the data the
        /// overlay reads the next time it populates.
        /// </summary>
        private PropertyDetailsAdapterBundle bundle;
        private PhotoBuilder photoBuilder;
        private View headerView;
        /// <summary>
        /// Stays zero until BuildForPropertyDetails measures it. AtTop compares the first list
        /// child's offset against this height minus overlayViewHeight.
        /// </summary>
        private int headerViewHeight;
        private bool isOverlay;
        private bool isTabletView;
        private string source;
        private ViewGroup overlayView;
        /// <summary>
        /// Used both as part of the AtTop threshold and as the distance the list is shifted after a
        /// group is expanded.
        /// </summary>
        private int overlayViewHeight;
        private BasicFactsBuilder overlayBuilder;
        private BasicFactsBuilder parentBuilder;

        /// <summary>
        /// Constructor for the details list. The tablet flag always comes from the screen helper.
        /// An overlay builder never gets a PhotoBuilder, so its photo members fall back to their
        /// defaults.
        /// </summary>
        public BasicFactsBuilder(PropertyDetailsAdapterBundle bundle, View headerView, string source, bool isOverlay = false, BasicFactsBuilder parentBuilder = null)
        {
            this.bundle = bundle;
            this.headerView = headerView;
            this.source = source;
            this.isOverlay = isOverlay;
            this.parentBuilder = parentBuilder;
            isTabletView = ScreenHelper.IsTablet;
            if (!isOverlay && HasPhotoView)
            {
                photoBuilder = new PhotoBuilder(this.bundle, headerView);
            }
            SetupEvents();
        }

        /// <summary>
        /// Wraps the property and header details in a new bundle, with isOverlay left false and no
        /// parent builder. The caller may force the tablet flag; when it passes null the screen
        /// helper decides.
        /// </summary>
        public BasicFactsBuilder(PropertySearchResultView property, PropertyHeaderDetailsViewModel headerDetails, View headerView, string source, bool? isTabletView = null)
        {
            bundle = new PropertyDetailsAdapterBundle(new PropertyDetailsFragmentBundle { Property = property, HeaderDetails = headerDetails });
            this.headerView = headerView;
            this.source = source;
            this.isTabletView = isTabletView ?? ScreenHelper.IsTablet;
            if (HasPhotoView)
            {
                photoBuilder = new PhotoBuilder(bundle, headerView);
            }
            SetupEvents();
        }

        #region Events

        /// <summary>
        /// Each button is looked up and wired only if the layout contains it, so layouts without
        /// some of these buttons still work. The details toggle also flips the partner builder on
        /// tablets: the main builder forwards to its overlay, and the overlay forwards to its
        /// parent, so both headers show the same state.
        /// </summary>
        private void SetupEvents()
        {
            var estimateButton = headerView.FindViewById<ImageButton>(Resource.Id.buttonAvm);
            if (estimateButton != null)
            {
                estimateButton.Click += (sender, e) =>
                {
                    // A new token source per click is passed to both the URL request and the wait,
                    // so cancelling the wait also cancels the request.
                    var cts = new CancellationTokenSource();
                    LaunchUrlInWebView("Investor Analysis", DataSdk.Properties.BuildValuateUrlAsync(Property.PropertyId, Property.OrgId, Property.ListingId, AuthContext.PropertyMode, cancellationToken: cts.Token), cts);
                    ServiceLocator.Get<IAnalyticsService>().Event(new AnalyticsEvent("Property Valuate Viewed"), true);
                };
            }
            var showingTimeButton = headerView.FindViewById<ImageButton>(Resource.Id.buttonShowingTime);
            if (showingTimeButton != null)
            {
                UpdateShowingTimeButton(showingTimeButton);
            }
            var avmDetailsButton = headerView.FindViewById<DrawableButton>(Resource.Id.buttonAvmDetails);
            if (avmDetailsButton != null)
            {
                avmDetailsButton.Click += (sender, e) =>
                {
                    ToggleEstimatedValueDetails();
                    if (isTabletView)
                    {
                        if (!isOverlay && overlayBuilder != null)
                        {
                            overlayBuilder.ToggleEstimatedValueDetails();
                        }
                        else if (parentBuilder != null)
                        {
                            parentBuilder.ToggleEstimatedValueDetails();
                        }
                    }
                };
            }
        }

        /// <summary>
        /// Fetches the showing URL on a pool thread. The button is made visible and clickable only
        /// when a non-empty URL comes back; otherwise it keeps the visibility the layout gave it.
        /// Visibility and the click handler are set through RunOnUi because the fetch continues off
        /// the UI thread.
        /// </summary>
        private void UpdateShowingTimeButton(ImageButton showingTimeButton)
        {
            var cts = new CancellationTokenSource();
            ApplicationContext.Activity.WaitForTask(TaskActionsDroid.LogExceptions(Task.Run(async () =>
            {
                var url = await DataSdk.Properties.BuildShowingTimeUrlAsync(Property.PropertyId, Property.OrgId, Property.ListingId, cts.Token);
                if (!string.IsNullOrEmpty(url))
                {
                    ApplicationContext.Activity.RunOnUi(() =>
                    {
                        showingTimeButton.Visibility = ViewStates.Visible;
                        showingTimeButton.Click += (sender, e) =>
                        {
                            // Reuses the URL already fetched by wrapping it in a completed task,
                            // so a click makes no second request.
                            LaunchUrlInWebView("Schedule a Showing", Task.FromResult(url), cts);
                            // When no source was given, the event is tagged with "Property
                            // Details".
                            ServiceLocator.Get<IAnalyticsService>().Event(new AnalyticsEvent("Property ShowingTime Viewed") { Attributes = new System.Collections.Generic.Dictionary<string, string> { { "Source", source ?? "Property Details" } } }, true);
                        };
                    });
                }
            }, cts.Token)), cancellationTokenSource: cts);
        }

        /// <summary>
        /// Awaits the URL inside Task.Run so the activity can show a progress message while it
        /// waits. A null or empty URL produces an error toast. Otherwise double quotes are stripped
        /// and the app navigates to a WebFragment carrying the title and URL.
        /// </summary>
        private void LaunchUrlInWebView(string title, Task<string> getUrlTask, CancellationTokenSource cts)
        {
            ApplicationContext.Activity.WaitForTask(TaskActionsDroid.LogExceptions(Task.Run(async () =>
            {
                var url = await getUrlTask;
                if (!string.IsNullOrEmpty(url))
                {
                    // A value such as "\"abc\"" becomes abc.
                    var encoded = url.Replace("\"", "");
                    var context = NavigationContext.Default();
                    // The WebBundle travels in the navigation data under this key.
                    context.Data.PutObject("zendenix:fragment_data", new WebBundle { Title = title, Url = encoded });
                    NavigationHelper.Redirect<WebFragment>(context);
                }
                else
                {
                    TaskActionsDroid.ToastError("Error retrieving " + title);
                }
            }, cts.Token)), "Retrieving " + title + "...", "Error retrieving " + title, cancellationTokenSource: cts);
        }

        #endregion //Events

        #region Updaters

        /// <summary>
        /// Only swaps the property and header details in the shared bundle. Nothing is redrawn
        /// here, so the caller must populate or build again, or call UpdateOverlay, to show the new
        /// data.
        /// </summary>
        public void Update(PropertySearchResultView property, PropertyHeaderDetailsViewModel propertyHeader)
        {
            bundle.Data.Property = property;
            bundle.Data.HeaderDetails = propertyHeader;
            if (photoBuilder != null)
            {
                photoBuilder.ResetVisibility();
            }
        }

        #endregion //Updaters

        #region Populators

        /// <summary>
        /// The main builder populates and shows its header. On a tablet it then finds the overlay
        /// view beside the list, measures both heights, and creates and builds an overlay builder.
        /// That overlay builder takes the else-if branch and may add a thumbnail when the screen is
        /// extra large or in landscape. Scroll handling is hooked up last.
        /// </summary>
        public void BuildForPropertyDetails()
        {
            Populate();
            if (!isOverlay)
            {
                headerView.Visibility = ViewStates.Visible;
                headerView.FindViewById(Resource.Id.layoutBasicPrimaryAttributes).Visibility = ViewStates.Visible;
                if (isTabletView)
                {
                    overlayView = ((ViewGroup)bundle.ListView.Parent).FindViewById<ViewGroup>(Resource.Id.property_details_overlay);
                    overlayView.SetBackgroundColor(Color.White);
                    // Both heights must be measured before the scroll handlers run, because AtTop
                    // depends on them.
                    headerViewHeight = headerView.GetMeasuredHeight<AbsListView.LayoutParams>();
                    overlayViewHeight = overlayView.GetMeasuredHeight<RelativeLayout.LayoutParams>();
                    // The overlay builder gets isOverlay true and this builder as its parent, so
                    // its own SetupEvents forwards detail toggles back here.
                    overlayBuilder = new BasicFactsBuilder(bundle, overlayView, source, true, this);
                    overlayBuilder.BuildForPropertyDetails();
                    SetupScrollingEvents();
                }
            }
            else if (isTabletView)
            {
                if (ScreenHelper.IsXLarge || ScreenHelper.IsLandscape)
                {
                    if (!string.IsNullOrEmpty(Property.ThumbnailPhotoUrl))
                    {
                        var header = headerView.FindViewById<CachedImageView>(Resource.Id.header_photo);
                        header.SetUrl(Property.ThumbnailPhotoUrl, Resource.Drawable.ic_list_house);
                        headerViewHeight = headerView.GetMeasuredHeight<AbsListView.LayoutParams>();
                        header.LayoutParameters.Height = headerViewHeight;
                        // The thumbnail width is 1.4 times the header height. For a height of 150,
                        // the width is 210.
                        header.LayoutParameters.Width = Convert.ToInt32(headerViewHeight * 1.4);
                        header.Visibility = ViewStates.Visible;
                    }
                }
            }
        }

        /// <summary>
        /// Populates, then hides the showing-time section and shows the primary attributes row for
        /// the tablet search-result layout.
        /// </summary>
        public void BuildForTabletSearchResultDetails()
        {
            Populate();
            headerView.FindViewById<View>(Resource.Id.basic_property_details_ShowingTime).Visibility = ViewStates.Gone;
            headerView.FindViewById<View>(Resource.Id.layoutBasicPrimaryAttributes).Visibility = ViewStates.Visible;
        }

        /// <summary>
        /// Does nothing when the bundle has no property. The suite result is passed on to decide
        /// whether the estimate is hidden. Overlay copies then hide their estimate and showing-time
        /// buttons, so those actions are offered only in the main header.
        /// </summary>
        public void Populate()
        {
            if (Property != null)
            {
                PopulateStatusAndType();
                var hasSuite = TryPopulateSuite();
                PopulatePricesAndEstimates(hasSuite);
                PopulateStats();
                if (isOverlay)
                {
                    var avmButton = headerView.FindViewById<ImageButton>(Resource.Id.buttonAvm);
                    var showingTimeButton = headerView.FindViewById<ImageButton>(Resource.Id.buttonShowingTime);
                    avmButton.Visibility = showingTimeButton.Visibility = ViewStates.Gone;
                }
            }
        }

        /// <summary>
        /// The icon and the status text are each optional in the layout.
        /// </summary>
        private void PopulateStatusAndType()
        {
            var iconView = headerView.FindViewById<CachedImageView>(Resource.Id.propertyDetailsTypeIcon);
            var statusText = headerView.FindViewById<TextView>(Resource.Id.propertyDetailsStatus);
            if (statusText != null)
            {
                statusText.Text = Property.StatusAsString;
            }
            if (iconView != null)
            {
                iconView.SetImageResource(Property.PropertyStatusIcon.ToMapIconResource());
            }
        }

        /// <summary>
        /// Returns false when the layout has no suite view, so a missing view never counts toward
        /// hiding the estimate. A null or empty suite clears the text and hides the view.
        /// </summary>
        private bool TryPopulateSuite()
        {
            var suiteTextView = headerView.FindViewById<TextView>(Resource.Id.basic_property_suite);
            if (suiteTextView == null)
            {
                return false;
            }
            var header = bundle.Data.HeaderDetails;
            var hasSuite = !string.IsNullOrEmpty(header?.SuiteUnit);
            suiteTextView.Text = hasSuite ? header.SuiteUnit : "";
            suiteTextView.Visibility = hasSuite ? ViewStates.Visible : ViewStates.Gone;
            return hasSuite;
        }

        /// <summary>
        /// The estimate is suppressed only when suite, primary price and secondary price are all
        /// present. For example, a suite "4B" with both prices hides it; drop any one of the three
        /// and the estimate shows if its value is above zero.
        /// </summary>
        private void PopulatePricesAndEstimates(bool hasSuite)
        {
            var hasPrice = TryPopulatePrice();
            var hasLease = TryPopulateLease();
            TryPopulateEstimate(hasSuite && hasPrice && hasLease);
        }

        /// <summary>
        /// Returns false when the layout lacks the price group. With a non-empty primary price it
        /// fills the price, an optional price-per-size and an optional suffix, then shows or hides
        /// the whole group.
        /// </summary>
        private bool TryPopulatePrice()
        {
            var priceLayout = headerView.FindViewById<ViewGroup>(Resource.Id.basic_property_details_PrimaryPriceGroup);
            if (priceLayout == null)
            {
                return false;
            }
            var hasPrice = !string.IsNullOrEmpty(Property.PrimaryPrice);
            if (hasPrice)
            {
                priceLayout.FindViewById<TextView>(Resource.Id.propertyDetailsPrice).Text = Property.PrimaryPrice.FormatPrice();
                // The pattern test is false for a null value, so price-per-size needs a positive
                // value and a non-null type.
                var hasPricePerSize = Property.PricePerSize is > 0 && Property.PricePerSizeType != null;
                // The chained assignment gives the separator and the price-per-size text the same
                // visibility.
                priceLayout.FindViewById<View>(Resource.Id.propertyDetailsPricePerSizeSeparator).Visibility = priceLayout.FindViewById<TextView>(Resource.Id.propertyDetailsPricePerSize).Visibility = hasPricePerSize ? ViewStates.Visible : ViewStates.Gone;
                if (hasPricePerSize)
                {
                    // A PricePerSize of 12 renders as "$12/" followed by the formatted size type.
                    priceLayout.FindViewById<TextView>(Resource.Id.propertyDetailsPricePerSize).Text = $"${Property.PricePerSize}/{Property.PricePerSizeType.FormatPricePerSizeType()}";
                }
                // The suffix text is set even when it is hidden; only its visibility depends on
                // whether the suffix is empty.
                priceLayout.FindViewById<View>(Resource.Id.propertyDetailsSuffixSeparator).Visibility = priceLayout.FindViewById<TextView>(Resource.Id.propertyDetailsSuffix).Visibility = !string.IsNullOrEmpty(Property.PrimaryPriceSuffix) ? ViewStates.Visible : ViewStates.Gone;
                priceLayout.FindViewById<TextView>(Resource.Id.propertyDetailsSuffix).Text = Property.PrimaryPriceSuffix.FormatPriceSuffix();
            }
            priceLayout.Visibility = hasPrice ? ViewStates.Visible : ViewStates.Gone;
            return hasPrice;
        }

        /// <summary>
        /// Same pattern as the primary price, applied to the secondary price. It has no per-size
        /// part, and the layout group is assumed to exist.
        /// </summary>
        private bool TryPopulateLease()
        {
            var leaseLayout = headerView.FindViewById<LinearLayout>(Resource.Id.basic_property_details_SecondaryPriceGroup);
            var hasLease = !string.IsNullOrEmpty(Property.SecondaryPrice);
            if (hasLease)
            {
                leaseLayout.FindViewById<TextView>(Resource.Id.propertyDetailsPrice).Text = Property.SecondaryPrice.FormatPrice();
                leaseLayout.FindViewById<View>(Resource.Id.propertyDetailsSuffixSeparator).Visibility = leaseLayout.FindViewById<TextView>(Resource.Id.propertyDetailsSuffix).Visibility = !string.IsNullOrEmpty(Property.SecondaryPriceSuffix) ? ViewStates.Visible : ViewStates.Gone;
                leaseLayout.FindViewById<TextView>(Resource.Id.propertyDetailsSuffix).Text = Property.SecondaryPriceSuffix.FormatPriceSuffix();
            }
            leaseLayout.Visibility = hasLease ? ViewStates.Visible : ViewStates.Gone;
            return hasLease;
        }

        /// <summary>
        /// Shows the estimate group when hide is false and the estimated value is above zero; a
        /// null value compares false. Listed or recently closed properties show the value line.
        /// Others hide it and may show one-month change, twelve-month percent and sold price
        /// instead. Range, confidence and date rows appear only when their data exists.
        /// </summary>
        private bool TryPopulateEstimate(bool hide)
        {
            var header = bundle.Data.HeaderDetails;
            var isActive = Property.IsListed() || Property.IsRecentlyClosed();
            var hasEstimate = !hide && header?.EstimatedValue > 0;
            if (hasEstimate)
            {
                if (header.EstimateType == "RVM")
                {
                    // Adds superscript markup to EstimateType on the header object, and every
                    // label below reuses it through ToHtml.
                    header.EstimateType += "<sup><small>®</small></sup>";
                }
                var estimateDetailsButton = headerView.FindViewById<DrawableButton>(Resource.Id.buttonAvmDetails);
                headerView.FindViewById<TextView>(Resource.Id.avmTypeLabel).TextFormatted = (header.EstimateType + ":").ToHtml();
                estimateDetailsButton.TextFormatted = (header.EstimateType + " details").ToHtml();
                // Because hasEstimate already requires a value above zero, this branch in effect
                // turns on isActive.
                if (isActive && header.EstimatedValue.HasValue)
                {
                    headerView.FindViewById<TextView>(Resource.Id.avm).Text = header.EstimatedValue.Value.ToUSCurrency();
                }
                else
                {
                    headerView.FindViewById<TextView>(Resource.Id.avmTypeLabel).Visibility = ViewStates.Gone;
                    headerView.FindViewById<TextView>(Resource.Id.avm).Visibility = ViewStates.Gone;
                    headerView.FindViewById<View>(Resource.Id.avmSpacer).Visibility = ViewStates.Gone;
                }
                if (header.EstimatedRangeFrom.HasValue && header.EstimatedRangeTo.HasValue)
                {
                    headerView.FindViewById<LinearLayout>(Resource.Id.dynamicLayoutAvmRangeGroup).Visibility = ViewStates.Visible;
                    headerView.FindViewById<TextView>(Resource.Id.avmRangeLabel).TextFormatted = (header.EstimateType + " Est. Range:").ToHtml();
                    headerView.FindViewById<TextView>(Resource.Id.avmRange).Text = $"{header.EstimatedRangeFrom.Value.ToUSCurrency()} - {header.EstimatedRangeTo.Value.ToUSCurrency()}";
                }
                if (header.EstimatedValueConfidenceScore.HasValue)
                {
                    headerView.FindViewById<LinearLayout>(Resource.Id.dynamicLayoutAvmConfidenceGroup).Visibility = ViewStates.Visible;
                    headerView.FindViewById<TextView>(Resource.Id.avmConfidenceLabel).TextFormatted = (header.EstimateType + " confidence:").ToHtml();
                    // Only stars 2 to 5 are switched to the large star drawable, and star 1 is
                    // left as the layout sets it. A count of 3 changes stars 2 and 3 and leaves 4
                    // and 5 untouched.
                    var confidence = header.ConfidenceScoreStarCount();
                    if (confidence >= 2)
                    {
                        headerView.FindViewById<CachedImageView>(Resource.Id.confidenceStar2).SetImageResource(Resource.Drawable.ic_confidence_star_large);
                    }
                    if (confidence >= 3)
                    {
                        headerView.FindViewById<CachedImageView>(Resource.Id.confidenceStar3).SetImageResource(Resource.Drawable.ic_confidence_star_large);
                    }
                    if (confidence >= 4)
                    {
                        headerView.FindViewById<CachedImageView>(Resource.Id.confidenceStar4).SetImageResource(Resource.Drawable.ic_confidence_star_large);
                    }
                    if (confidence == 5)
                    {
                        headerView.FindViewById<CachedImageView>(Resource.Id.confidenceStar5).SetImageResource(Resource.Drawable.ic_confidence_star_large);
                    }
                }
                if (header.EstimateDate.HasValue)
                {
                    headerView.FindViewById<ViewGroup>(Resource.Id.dynamicLayoutAvmDateGroup).Visibility = ViewStates.Visible;
                    headerView.FindViewById<TextView>(Resource.Id.avmDateLabel).TextFormatted = $"Last {header.EstimateType} update:".ToHtml();
                    headerView.FindViewById<TextView>(Resource.Id.avmDate).Text = header.EstimateDate.Value.ToShortDateString();
                }
                if (!isActive)
                {
                    if (header.Last1MonthChangeAmount.HasValue)
                    {
                        headerView.FindViewById<LinearLayout>(Resource.Id.dynamicLayoutAvm1MonthAgoGroup).Visibility = ViewStates.Visible;
                        headerView.FindViewById<TextView>(Resource.Id.avm1MonthAgo).Text = header.Last1MonthChangeAmount.Value.ToUSCurrency();
                    }
                    if (header.Last12MonthChangePercent.HasValue)
                    {
                        headerView.FindViewById<LinearLayout>(Resource.Id.dynamicLayoutAvm12MonthPercentGroup).Visibility = ViewStates.Visible;
                        // Formats to two decimals: 3.456 shows as "3.46%".
                        headerView.FindViewById<TextView>(Resource.Id.avm12MonthPercent).Text = $"{header.Last12MonthChangePercent:0.00}%";
                    }
                    // Compares false when SoldPrice is null, so the row stays hidden.
                    if (header.SoldPrice > 0)
                    {
                        headerView.FindViewById<LinearLayout>(Resource.Id.dynamicLayoutListingSoldPrice).Visibility = ViewStates.Visible;
                        headerView.FindViewById<TextView>(Resource.Id.listingSoldPrice).Text = header.SoldPrice.Value.ToUSCurrency();
                    }
                }
                var otherFilesButton = headerView.FindViewById<DrawableButton>(Resource.Id.buttonWatchAvm);
                otherFilesButton.TextFormatted = $"More about {header.EstimateType}s".ToHtml();
                // Removing before adding keeps exactly one handler on the button when Populate
                // runs again.
                otherFilesButton.Click -= ShowEstimateDetails;
                otherFilesButton.Click += ShowEstimateDetails;
            }
            // When there is no estimate, the whole group is hidden, which also hides any rows set
            // visible on an earlier pass.
            headerView.FindViewById<LinearLayout>(Resource.Id.dynamicLayoutAvmGroup).Visibility = hasEstimate ? ViewStates.Visible : ViewStates.Gone;
            return hasEstimate;
        }

        /// <summary>
        /// Builds an intent for the text activity with a fixed title and an HTML body, then starts
        /// it from a pool thread inside a wait that shows a loading message and an error message.
        /// </summary>
        private void ShowEstimateDetails(object sender, EventArgs e)
        {
            ApplicationContext.Activity.WaitForTask(TaskActionsDroid.LogExceptions(Task.Run(() =>
            {
                var intent = new Intent(ApplicationContext.Activity, typeof(SettingsTextActivity));
                intent.PutExtra(SettingsTextActivity.EXTRA_TITLE, "RVMs and AVMs");
                intent.PutExtra(SettingsTextActivity.EXTRA_TEXT, "<h4>About the RVM® (and AVMs)</h4>\n" +
                                                                 "<p>The Realtors Valuation Model® (RVM®) is a property estimate generated by ZENDENIX that factors MLS listing, sales and off-market data to yield a high quality automated home valuation. RVMs are displayed only when certain criteria for an accurate result are fulfilled, such as sufficient comparable MLS listing data to help calculate the estimate. When an RVM cannot be generated, ZENDENIX displays an alternate AVM in its place, based on public records.</p>\n\n" +
                                                                 "<h4>About Confidence Scores</h4>\n" +
                                                                 "<p>The RVM Confidence Score is a value between zero and five stars that indicates the quality of the underlying data that is used to generate a property estimate. High confidence scores indicate that the data used to produce the estimated value was richer and more consistent than when the confidence score is lower.</p>");
                ApplicationContext.Activity.StartActivity(intent);
            })), "Loading...", "Error loading estimate details");
        }

        /// <summary>
        /// Flips the details group between visible and gone. When it opens, the button reads "Hide
        /// " plus the type plus " details" and shows an up arrow. When it closes, the prefix is
        /// dropped and a down arrow shows.
        /// </summary>
        public void ToggleEstimatedValueDetails()
        {
            var header = bundle.Data.HeaderDetails;
            var avmDetailsButton = headerView.FindViewById<DrawableButton>(Resource.Id.buttonAvmDetails);
            var group = headerView.FindViewById<LinearLayout>(Resource.Id.dynamicLayoutAvmDetailsGroup);
            group.Visibility = group.Visibility == ViewStates.Visible ? ViewStates.Gone : ViewStates.Visible;
            avmDetailsButton.TextFormatted = ((group.Visibility == ViewStates.Gone ? "" : "Hide ") + header.EstimateType + " details").ToHtml();
            avmDetailsButton.DrawableRight = group.Visibility == ViewStates.Visible ? Resource.Drawable.ic_arrow_up_open : Resource.Drawable.ic_arrow_down_closed;
        }

        /// <summary>
        /// Phones split the stats over two text views using GetStats(1) and GetStats(2). Tablets
        /// put GetStats(null) in the first view only. Bullets combine the status bullets, days on
        /// the platform and a pending tag. Overlay builders always hide the bullets.
        /// </summary>
        private void PopulateStats()
        {
            var fullDetails = bundle.Data.FullDetails;
            var primaryAttributesTextView = headerView.FindViewById<TextView>(Resource.Id.primaryAttributes);
            var primaryAttributesTextView2 = headerView.FindViewById<TextView>(Resource.Id.primaryAttributes2);
            var primaryStats = Property.GetStats(isTabletView ? null : 1);
            if (!string.IsNullOrEmpty(primaryStats))
            {
                primaryAttributesTextView.TextFormatted = primaryStats.ToHtml();
            }
            else
            {
                primaryAttributesTextView.Visibility = ViewStates.Gone;
            }
            if (!isTabletView)
            {
                var primaryStats2 = Property.GetStats(2);
                if (!string.IsNullOrEmpty(primaryStats2))
                {
                    primaryAttributesTextView2.TextFormatted = primaryStats2.ToHtml();
                }
                else
                {
                    primaryAttributesTextView2.Visibility = ViewStates.Gone;
                }
            }
            var bullets = headerView.FindViewById<TextView>(Resource.Id.bullets);
            // When full details or their bullet list is null, an empty list is used.
            var attrs = fullDetails?.PropertyStatusBullets ?? new System.Collections.Generic.List<string>();
            if (Property.DaysInZendenix != null)
            {
                attrs.Add("Days in ZENDENIX: " + Property.DaysInZendenix);
            }
            if (Property.FeaturedTagType == FeaturedTagType.Pending)
            {
                attrs.Add(Property.FeaturedTag);
            }
            if (attrs.Any() && !isOverlay)
            {
                var attr = new StringBuilder();
                // Each item gets a bullet entity. Tablets join items with two non-breaking spaces
                // on one line, and phones join them with line breaks. For example, A and B on a
                // phone become "&#8226; A<br/>&#8226; B".
                foreach (var txt in attrs)
                {
                    // A separator goes before every item except the first.
                    if (attr.ToString().Length > 0)
                    {
                        attr.Append(isTabletView ? "&nbsp;&nbsp;" : "<br/>");
                    }
                    attr.Append("&#8226; " + txt);
                }
                bullets.TextFormatted = attr.ToString().ToHtml();
            }
            else
            {
                bullets.Visibility = ViewStates.Gone;
            }
        }

        #endregion //Populators

        #region Scrolling

        /// <summary>
        /// oldAtTop is captured by the handler, so the overlay changes only on transitions between
        /// at-top and scrolled. It starts true, so the first scroll past the threshold shows the
        /// overlay. The group-click handler takes over expand and collapse. On expand it selects
        /// the group and then shifts the content down by the overlay height.
        /// </summary>
        private void SetupScrollingEvents()
        {
            var oldAtTop = true;
            bundle.ListView.Scroll += (sender, e) =>
            {
                var scrollTop = AtTop();
                if (scrollTop != oldAtTop)
                {
                    oldAtTop = scrollTop;
                    if (scrollTop)
                    {
                        HideOverlayView();
                    }
                    else
                    {
                        ShowOverlayView();
                    }
                }
            };
            bundle.ListView.GroupClick += (sender, e) =>
            {
                var exBundle = bundle.ListView;
                if (exBundle.IsGroupExpanded(e.GroupPosition))
                {
                    exBundle.CollapseGroup(e.GroupPosition);
                }
                else
                {
                    exBundle.ExpandGroup(e.GroupPosition);
                    exBundle.SetSelectedGroup(e.GroupPosition);
                    // A negative distance over 1 ms moves the content down by overlayViewHeight
                    // right after SetSelectedGroup.
                    exBundle.SmoothScrollBy(-1 * overlayViewHeight, 1);
                }
            };
        }

        private void ShowOverlayView()
        {
            overlayView.Visibility = ViewStates.Visible;
        }

        private void HideOverlayView()
        {
            // Invisible, unlike Gone, keeps the overlay's space in the layout.
            overlayView.Visibility = ViewStates.Invisible;
        }

        /// <summary>
        /// True while the first list item is visible and has scrolled by no more than the header
        /// height minus the overlay height. With a header of 400 and an overlay of 150, an offset
        /// of -250 counts as at top and -251 does not.
        /// </summary>
        private bool AtTop()
        {
            return bundle.ListView.FirstVisiblePosition == 0 && Math.Abs(bundle.ListView.GetChildAt(0).Top) <= headerViewHeight - overlayViewHeight;
        }

        /// <summary>
        /// Requires the overlay builder, which exists only after BuildForPropertyDetails has run on
        /// a tablet main builder.
        /// </summary>
        public void UpdateOverlay()
        {
            overlayBuilder.Populate();
        }

        #endregion //Scrolling

        #region Photos

        /// <summary>
        /// Does nothing when this builder has no photo builder, as with overlay builders or headers
        /// without a photo view.
        /// </summary>
        public void BuildPhotoPager(PropertyDetailsEnums.PhotoPagerDisplay photoPagerDisplay, bool showFullScreen, PhotoViewType currentViewType = PhotoViewType.PhotoView, bool isMiniDetails = false)
        {
            if (photoBuilder != null)
            {
                photoBuilder.BuildPhotoPager(photoPagerDisplay, showFullScreen, currentViewType, isMiniDetails);
            }
        }

        /// <summary>
        /// Reports Hidden when there is no photo builder.
        /// </summary>
        public PropertyDetailsEnums.PhotoPagerDisplay PhotoPagerDisplay => photoBuilder?.PhotoPagerDisplay ?? PropertyDetailsEnums.PhotoPagerDisplay.Hidden;

        public PhotoViewType PhotoViewType => photoBuilder?.CurrentViewType ?? PhotoViewType.PhotoView;

        /// <summary>
        /// Decides in the constructors whether a PhotoBuilder is created.
        /// </summary>
        private bool HasPhotoView => headerView != null && headerView.ContainsView(Resource.Id.header_photo_view);

        /// <summary>
        /// Requires a photo builder, so it is only valid when the header contains a photo view.
        /// </summary>
        public void CheckMapViewAvailability(CancellationTokenSource cts)
        {
            photoBuilder.CheckMapViewAvailability(cts);
        }

        #endregion

        /// <summary>
        /// Destroys the photo builder, disposes the overlay builder, and clears the view and bundle
        /// references. The overlay builder has no overlay of its own, so the recursion stops after
        /// one level.
        /// </summary>
        public void Dispose()
        {
            bundle = null;
            if (photoBuilder != null)
            {
                photoBuilder.Destroy();
                photoBuilder = null;
            }
            headerView = null;
            overlayView = null;
            if (overlayBuilder != null)
            {
                overlayBuilder.Dispose();
                overlayBuilder = null;
            }
            parentBuilder = null;
        }

        /// <summary>
        /// Read through the bundle on every access, so it reflects the latest Update.
        /// </summary>
        private PropertySearchResultView Property => bundle.Data.Property;
    }
}
