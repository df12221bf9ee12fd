/*
 * Drives the Android views of an ambient area screen with three builders that share a base class
 * holding the current AmbientFragmentBundle. Each constructor looks up its views, renders them
 * once through DisplayData, then attaches event handlers; Update swaps in a new bundle and renders
 * again with the same views and adapters. Rendering is posted to the UI thread, and it picks
 * between data views and a no-location prompt from GpsHelper.CanGetLocation. Searches started by
 * clicks run on Task.Run, wrapped in TaskActionsDroid.LogExceptions and shown through WaitForTask
 * with a progress message and an error message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using ZENDENIX.Mobile.Droid.Fragments;

using ZENDENIX.Mobile.Shared;
using ZENDENIX.Mobile.Shared.Sdk;
using static ZENDENIX.Mobile.Shared.SearchEnums;
using static ZENDENIX.Mobile.Droid.UIEnums;

namespace ZENDENIX.Mobile.Droid.Adapters
{
    #region AmbientSearchIndicatorBuilder

    /// <summary>
    /// Shows a nearby-location header and a list of search indicators from AmbientData.Searches. On
    /// tablets it also shows a second header for the market data location. Clicks on these start
    /// radius or location searches.
    /// </summary>
    public class AmbientSearchIndicatorBuilder : AmbientBuilderBase
    {
        /// <summary>
        /// Command passed to the radius searches started from the header and from list item clicks;
        /// the tablet market header uses RedirectPropertySearchCommand.Instance instead.
        /// </summary>
        private IPropertySearchBehaviorCommand searchCommand;
        protected View layoutView;
        /// <summary>
        /// Assigned once in the constructor and read by both DisplayData and SetupEvents, so the
        /// constructor fills it before it calls either of them.
        /// </summary>
        public readonly AmbientSearchIndicatorViewHolder ViewHolder;

        public class AmbientSearchIndicatorViewHolder
        {
            public ViewGroup Container { get; set; }
            public ScrollView Scroller { get; set; }
            public ListView SearchList { get; set; }
            public ViewGroup Header { get; set; }
            public TextView NeighborhoodDescription { get; set; }
            public TextView Neighborhood { get; set; }
            public ViewGroup NoLocation { get; set; }
            public TextView NoLocationText { get; set; }
            public Button NoLocationButton { get; set; }
            public Button NoLocationOverrideButton { get; set; }

            /// <summary>
            /// These three are set only when ScreenHelper.IsTablet is true and stay null on phones.
            /// Every use of them in this class sits behind the same tablet check.
            /// </summary>
            public ViewGroup IndicatorHeader { get; set; }
            public TextView IndicatorNeighborhoodDescription { get; set; }
            public TextView IndicatorNeighborhood { get; set; }
        }

        /// <summary>
        /// Scroller is found under layoutView; every other view is found under view. The steps run
        /// in a fixed order: fill the holder, add the tablet fields, theme the header, render, then
        /// attach events.
        /// </summary>
        public AmbientSearchIndicatorBuilder(View layoutView, View view, AmbientFragmentBundle data, IPropertySearchBehaviorCommand searchCommand)
            : base(data)
        {
            this.layoutView = layoutView;
            this.searchCommand = searchCommand;

            // The header's text views are looked up inside the header rather than from view. On
            // tablets, indicatorheader holds children with the same ids, so a lookup on view alone
            // could not tell the two headers apart.
            var tabletHeader = view.FindViewById<ViewGroup>(Resource.Id.header);

            ViewHolder = new AmbientSearchIndicatorViewHolder
            {
                Container = view.FindViewById<ViewGroup>(Resource.Id.searchlayout),
                Scroller = layoutView.FindViewById<ScrollView>(Resource.Id.ambient_layout_scroller),

                SearchList = view.FindViewById<ListView>(Resource.Id.search_list),
                Header = tabletHeader,
                Neighborhood = tabletHeader.FindViewById<TextView>(Resource.Id.indicator_neighborhood),
                NeighborhoodDescription = tabletHeader.FindViewById<TextView>(Resource.Id.indicator_neighborhood_description),

                NoLocation = view.FindViewById<ViewGroup>(Resource.Id.nolocationoption),
                NoLocationText = view.FindViewById<TextView>(Resource.Id.aein_location_text),
                NoLocationButton = view.FindViewById<Button>(Resource.Id.aein_location_button),
                NoLocationOverrideButton = view.FindViewById<Button>(Resource.Id.aein_location_button_override),
            };

            if (ScreenHelper.IsTablet)
            {
                var tabletIndicatorHeader = view.FindViewById<ViewGroup>(Resource.Id.indicatorheader);

                ViewHolder.IndicatorHeader = tabletIndicatorHeader;
                ViewHolder.IndicatorNeighborhood = tabletIndicatorHeader.FindViewById<TextView>(Resource.Id.indicator_neighborhood);
                ViewHolder.IndicatorNeighborhoodDescription = tabletIndicatorHeader.FindViewById<TextView>(Resource.Id.indicator_neighborhood_description);
            }

            ViewHolder.Header.SetBackgroundResource(ApplicationTheme.Current.AmbientHeaderDrawableId);

            DisplayData();
            SetupEvents(view);
        }

        private void DisplayData()
        {
            // The indicator models are built before the UI-thread post. A null AmbientData or a
            // null Searches gives an empty list, so the adapter is never handed null.
            var ambientData = data.AmbientData;

            var settings = AuthContext.Settings;

            var indicators = ambientData?.Searches?.Select(s => new IndicatorViewModel
            {
                Description = s.Description,
                FormattedValue = s.FormattedValue
            }).ToList() ?? new List<IndicatorViewModel>();

            // Read once, so the Container and NoLocation visibilities below come from the same
            // value: exactly one of them is Visible and the other is Gone.
            var canGetLocation = GpsHelper.CanGetLocation;

            ApplicationContext.Activity.RunOnUi(() =>
            {
                ViewHolder.Container.Visibility = canGetLocation ? ViewStates.Visible : ViewStates.Gone;
                ViewHolder.NoLocation.Visibility = !canGetLocation ? ViewStates.Visible : ViewStates.Gone;

                if (canGetLocation)
                {
                    ViewHolder.NeighborhoodDescription.Text = NearbyDescription;
                    ViewHolder.Neighborhood.Text = NearbyPlace;
                    ViewHolder.Neighborhood.Selected = true;

                    // Invisible rather than Gone keeps the header's space in the layout when there
                    // is no nearby location.
                    ViewHolder.Header.Visibility = (ambientData?.NearbyLocation != null) ? ViewStates.Visible : ViewStates.Invisible;

                    if (ScreenHelper.IsTablet)
                    {
                        ViewHolder.IndicatorNeighborhood.Text = MarketDataPlace;
                        ViewHolder.IndicatorNeighborhood.Selected = true;

                        // Shown whenever AmbientData exists, even if MarketDataLocation is null;
                        // in that case MarketDataPlace is empty and the header shows no place
                        // text.
                        ViewHolder.IndicatorHeader.Visibility = (ambientData != null) ? ViewStates.Visible : ViewStates.Invisible;
                    }

                    // The first render creates the adapter, and later renders from Update hand the
                    // new list to the adapter created here, so item click positions stay bound to
                    // one adapter.
                    if (ViewHolder.SearchList.Adapter == null)
                    {
                        ViewHolder.SearchList.Adapter = new AmbientIndicatorListAdapter(Resource.Layout.list_ambient_indicator, indicators);
                    }
                    else
                    {
                        (ViewHolder.SearchList.Adapter as AmbientIndicatorListAdapter).UpdateResults(indicators);
                    }

                    // The list is filled even when it is empty, but it is visible only when
                    // Searches has at least one entry.
                    ViewHolder.SearchList.Visibility = (ambientData?.Searches != null && ambientData.Searches.Count > 0) ? ViewStates.Visible : ViewStates.Invisible;
                    // Called after the adapter has the new items, so the height it sets follows
                    // the current item count.
                    ViewHolder.SearchList.SetHeightBasedOnChildren();
                }
                else
                {
                    // Without location permission the text asks for access and the button reads
                    // "Accept Permissions". With permission granted but location still
                    // unavailable, both ask to enable Location Services.
                    var haspermissions = GpsHelper.HasPermissions;

                    var permissiontext = !haspermissions ? "Allow ZENDENIX to access this device's location" : "Enable Location Services";

                    ViewHolder.NoLocationText.Text = $"{permissiontext} in order to view data for the nearby area.";
                    ViewHolder.NoLocationButton.Text = !haspermissions ? "Accept Permissions" : "Enable Location Services";
                }
            });
        }

        /// <summary>
        /// Event handlers read the data field when they fire rather than capturing it, so after
        /// Update they act on the new bundle.
        /// </summary>
        public override void Update(AmbientFragmentBundle data)
        {
            this.data = data;
            this.DisplayData();
        }

        protected virtual void SetupEvents(View view)
        {
            // The header search uses the nearby text as its recent-search label. For example, a
            // radius of 3 with the place "Midtown" gives "Properties within 3 miles of me in:
            // Midtown".
            ViewHolder.Header.Click += (sender, e) =>
            {
                ApplicationContext.Activity.WaitForTask(
                    TaskActionsDroid.LogExceptions(Task.Run(async () =>
                    {
                        var recentSearchDescription = $"{NearbyDescription} {NearbyPlace}";

                        await PropertySearchHelper.ExecuteSearchByRadiusAsync(searchCommand, recentSearchDescription: recentSearchDescription);
                    })),
                    "Searching for properties...",
                    "Error searching for properties");
            };

            this.ViewHolder.SearchList.ItemClick += (sender, e) =>
            {
                ApplicationContext.Activity.WaitForTask(
                    TaskActionsDroid.LogExceptions(Task.Run(async () =>
                    {
                        // e.Position indexes Searches in the current bundle. The list items were
                        // built from that collection in the same order, so positions line up as
                        // long as the adapter holds the latest render.
                        var indicator = data.AmbientData.Searches[e.Position];

                        var recentSearchDescription = $"{indicator.Description} {NearbyDescription} {NearbyPlace}";

                        await PropertySearchHelper.ExecuteSearchByRadiusAsync(searchCommand, indicator, recentSearchDescription);
                    })),
                    "Searching for properties...",
                    "Error searching for properties");
            };

            // Phones get pull-to-refresh from the current fragment when it is an
            // AmbientFragmentBase. Tablets instead get the market data header click.
            if (!ScreenHelper.IsTablet)
            {
                if (NavigationHelper.CurrentFragment is AmbientFragmentBase fragment)
                    fragment.SetupPullToRefresh(view);
            }
            else
            {
                ViewHolder.IndicatorHeader.Click += (sender, e) =>
                {
                    var recentSearchDescription = $"{NearbyDescription} {MarketDataPlace}";

                    // The same token goes to Task.Run and to WaitForTask, so cancelling from the
                    // waiting UI can stop the task if it has not started yet.
                    CancellationTokenSource cancellationTokenSource = new CancellationTokenSource();

                    ApplicationContext.Activity.WaitForTask(
                        TaskActionsDroid.LogExceptions(Task.Run(async () =>
                        {
                            // MarketDataLocation is read when the task runs, from whichever bundle
                            // Update last set.
                            await PropertySearchHelper.ExecuteSearchByLocationAsync(data.AmbientData.MarketDataLocation, RedirectPropertySearchCommand.Instance, recentSearchDescription);
                        }, cancellationTokenSource.Token)),
                        "Searching...",
                        "Error retrieving search results",
                        cancellationTokenSource: cancellationTokenSource);
                };
            }

            ViewHolder.NoLocationButton.Click += (sender, e) =>
            {
                GpsHelper.PromptIfNoLocation();
            };

            // Phones open the user settings group directly. Tablets navigate to SettingsFragment
            // with SelectedIndex 2 passed in the fragment bundle.
            ViewHolder.NoLocationOverrideButton.Click += (sender, e) =>
            {
                if (!ScreenHelper.IsTablet)
                {
                    SettingsHelper.Open(SettingsGroupType.User_Settings);
                }
                else
                {
                    var context = NavigationContext.Default();

                    context.Data.PutObject(UIConstants.FragmentDataKeyName, new SettingsFragmentBundle
                    {
                        SelectedIndex = 2
                    });

                    NavigationHelper.Redirect<SettingsFragment>(context);
                }
            };
        }

        /// <summary>
        /// Empty when there is no nearby location. Otherwise the radius text has any ".0" substring
        /// removed, and "mile" is used only when the radius equals 1: a radius of 1 gives
        /// "Properties within 1 mile of me in:", and 2.5 gives "2.5 miles".
        /// </summary>
        private string NearbyDescription => data.AmbientData?.NearbyLocation == null
                                            ? ""
                                            : $@"Properties within {AuthContext.Settings.SearchRadiusInMiles.ToString().Replace(".0", "")} {(AuthContext.Settings.SearchRadiusInMiles == 1 ? "mile" : "miles")} of me in:";

        /// <summary>
        /// Both place names fall back to an empty string, so header text is never set to null.
        /// </summary>
        private string NearbyPlace => data.AmbientData?.NearbyLocation?.Description ?? string.Empty;
        private string MarketDataPlace => data.AmbientData?.MarketDataLocation?.Description ?? string.Empty;
    }

    #endregion

    #region AmbientBuilderBase

    /// <summary>
    /// Common holder for the bundle each builder renders; subclasses implement Update to store a
    /// new bundle and render again.
    /// </summary>
    public abstract class AmbientBuilderBase
    {
        /// <summary>
        /// Protected and reassigned by Update. Subclass lambdas read this field at call time, not a
        /// copy made at construction.
        /// </summary>
        protected AmbientFragmentBundle data;
        public abstract void Update(AmbientFragmentBundle data);

        public AmbientBuilderBase(AmbientFragmentBundle data)
        {
            this.data = data;
        }
    }

    #endregion

    #region AmbientIndicatorBuilder

    /// <summary>
    /// Renders market activity indicators for the market data location, with a phone-only header,
    /// pull-to-refresh and no-location prompt.
    /// </summary>
    public class AmbientIndicatorBuilder : AmbientBuilderBase
    {
        private IPropertySearchBehaviorCommand searchCommand;

        View layoutView;

        /// <summary>
        /// Cached from layoutView so that Update renders reuse the same list and adapter.
        /// </summary>
        ListView ambientIndicatorList;

        public AmbientIndicatorBuilder(View layoutView, AmbientFragmentBundle data, IPropertySearchBehaviorCommand searchCommand) : base(data)
        {
            this.layoutView = layoutView;
            this.searchCommand = searchCommand;

            ambientIndicatorList = layoutView.FindViewById<ListView>(Resource.Id.ambient_indicator_list);

            DisplayData();
            SetupEvents();
        }

        private void DisplayData()
        {
            var md_LocBundle = data;
            var ambientData = md_LocBundle.AmbientData;

            // Market data and indicators are checked separately: the description and header need
            // MarketDataLocation, and the list needs a non-empty MarketActivityIndicators.
            var hasMarketData = ambientData != null && ambientData.MarketDataLocation != null;

            var hasIndicators = ambientData != null && ambientData.MarketActivityIndicators != null &&
                ambientData.MarketActivityIndicators.Any();

            // An empty list stands in when there are no indicators, so the adapter code below has
            // no null case.
            var indicators = hasIndicators ? ambientData.MarketActivityIndicators : new List<IndicatorViewModel>();

            bool canGetLocation = GpsHelper.CanGetLocation;

            ApplicationContext.Activity.RunOnUi(() =>
            {
                // Views other than the list are looked up again on every render rather than
                // cached.
                var mainLayout = layoutView.FindViewById<ViewGroup>(Resource.Id.ambient_layout);
                mainLayout.Visibility = canGetLocation ? ViewStates.Visible : ViewStates.Gone;

                // On tablets the no-location option is not touched here; only mainLayout is hidden
                // when location is unavailable.
                if (!ScreenHelper.IsTablet)
                {
                    var noLocationOption = layoutView.FindViewById<ViewGroup>(Resource.Id.nolocationoption);
                    noLocationOption.Visibility = !canGetLocation ? ViewStates.Visible : ViewStates.Gone;
                }

                if (canGetLocation)
                {
                    if (!ScreenHelper.IsTablet)
                    {
                        var item_header = layoutView.FindViewById<ViewGroup>(Resource.Id.item_header);

                        var marketDataLocation = item_header.FindViewById<TextView>(Resource.Id.item_header_subtitle);
                        marketDataLocation.Text = MarketDataPlace;
                        marketDataLocation.Selected = true;

                        item_header.Visibility = hasMarketData ? ViewStates.Visible : ViewStates.Invisible;

                        item_header.SetBackgroundResource(ApplicationTheme.Current.AmbientHeaderDrawableId);
                    }

                    var ambientDescription = layoutView.FindViewById<TextView>(Resource.Id.ambient_indicators_description);

                    if (hasMarketData)
                    {
                        // The title resource depends on the property mode: Residential uses
                        // ambientMLSIndicatorTitle and every other mode uses
                        // ambientIndicatorTitle. The market location description is then formatted
                        // into it.
                        ambientDescription.Text = (AuthContext.PropertyMode == PropertyMode.Residential ? ambientDescription.Context.Resources.GetString(Resource.String.ambientMLSIndicatorTitle) : ambientDescription.Context.Resources.GetString(Resource.String.ambientIndicatorTitle)).WithFormat(ambientData.MarketDataLocation.Description);

                        ambientDescription.Visibility = ViewStates.Visible;
                    }
                    else
                    {
                        ambientDescription.Visibility = ViewStates.Invisible;
                    }

                    //Populate Indicators
                    if (ambientIndicatorList.Adapter == null)
                        ambientIndicatorList.Adapter = new AmbientIndicatorListAdapter(Resource.Layout.list_ambient_indicator, indicators);
                    else
                        (ambientIndicatorList.Adapter as AmbientIndicatorListAdapter).UpdateResults(indicators);

                    ambientIndicatorList.Visibility = hasIndicators ? ViewStates.Visible : ViewStates.Invisible;

                    ambientIndicatorList.SetHeightBasedOnChildren();
                }
                else
                {
                    // The prompt text and button label follow the same permission rule as the
                    // search indicator builder, but only on phones.
                    if (!ScreenHelper.IsTablet)
                    {
                        var ambientConfigureText = layoutView.FindViewById<TextView>(Resource.Id.aein_location_text);
                        ambientConfigureText.Text = $"{(!GpsHelper.HasPermissions ? "Allow ZENDENIX to access this device's location" : "Enable Location Services")} in order to view data for the nearby area.";

                        var textButton = layoutView.FindViewById<Button>(Resource.Id.aein_location_button);
                        textButton.Text = !GpsHelper.HasPermissions ? "Accept Permissions" : "Enable Location Services";
                    }
                }
            });
        }

        public override void Update(AmbientFragmentBundle data)
        {
            this.data = data;
            this.DisplayData();
        }

        /// <summary>
        /// Every handler here is attached only on phones; on tablets this method does nothing.
        /// </summary>
        void SetupEvents()
        {
            if (!ScreenHelper.IsTablet)
            {
                if (NavigationHelper.CurrentFragment is AmbientFragmentBase fragment)
                    fragment.SetupPullToRefresh(this.layoutView);

                var swipeView = layoutView.FindViewById<AndroidX.SwipeRefreshLayout.Widget.SwipeRefreshLayout>(Resource.Id.swipelayout);

                // A second lookup of the same list id, local to this method; it finds the same
                // view as the cached field.
                var ambientIndicatorList = layoutView.FindViewById<ListView>(Resource.Id.ambient_indicator_list);
                ambientIndicatorList.Scroll += (sender, e) =>
                {
                    // Reads the Top of the first visible child. A value of 0 or more enables the
                    // swipe refresh; an empty list gives 0, which also enables it. For example, a
                    // first child with Top -40 is partly scrolled off, so refresh is disabled and
                    // the list can scroll back up.
                    var firstVisiblePosition = e.View != null && e.View.ChildCount > 0 ? e.View.GetChildAt(0).Top : 0;

                    // Enable the pull to refresh view
                    swipeView.Enabled = firstVisiblePosition >= 0;
                };

                // Searches the market data location with this builder's command, using the place
                // name alone as the recent-search label.
                layoutView.FindViewById<RelativeLayout>(Resource.Id.item_header).Click += (sender, e) =>
                {
                    CancellationTokenSource cancellationTokenSource = new CancellationTokenSource();

                    ApplicationContext.Activity.WaitForTask(
                        TaskActionsDroid.LogExceptions(Task.Run(async () =>
                        {
                            await PropertySearchHelper.ExecuteSearchByLocationAsync(data.AmbientData.MarketDataLocation, searchCommand, MarketDataPlace);
                        }, cancellationTokenSource.Token)),
                        "Searching...",
                        "Error retrieving search results",
                        cancellationTokenSource: cancellationTokenSource);
                };

                layoutView.FindViewById<Button>(Resource.Id.aein_location_button).Click += (sender, e) =>
                {
                    GpsHelper.PromptIfNoLocation();
                };

                layoutView.FindViewById<Button>(Resource.Id.aein_location_button_override).Click += (sender, e) =>
                {
                    SettingsHelper.Open(SettingsGroupType.User_Settings);
                };
            }
        }

        private string MarketDataPlace => data.AmbientData?.MarketDataLocation?.Description ?? string.Empty;
    }

    #endregion

    #region AmbientSearchBuilder

    /// <summary>
    /// Combines a text and voice search box, a nearby-location header that starts a radius search,
    /// and a list of advanced search entries that toggle, navigate or search.
    /// </summary>
    public class AmbientSearchBuilder : AmbientBuilderBase
    {
        private ResizedRelativeLayout layoutView;

        /// <summary>
        /// Owns the search text box, suggestion list, history button and voice input for the ids
        /// passed below.
        /// </summary>
        private SearchBuilder searchBuilder;

        private ListView advancedList;

        /// <summary>
        /// Kept so that item clicks can index its Results and so that market area toggles can
        /// refill it.
        /// </summary>
        private SearchListAdapter advancedAdapter;

        public AmbientSearchBuilder(ResizedRelativeLayout layoutView, AmbientFragmentBundle data) : base(data)
        {
            this.layoutView = layoutView;

            // The voice request code given here must match the code the activity later passes to
            // HandleVoiceCommandResult.
            this.searchBuilder = new SearchBuilder(layoutView,
                                                   Resource.Id.suggestion_list,
                                                   Resource.Id.search_list,
                                                   Resource.Id.search_textbox,
                                                   Resource.Id.ambient_search_button,
                                                   Resource.Id.history_button,
                                                   RequestCodeConstants.AmbientSearchVoiceThenRecent,
                                                   "Speak address to search",
                                                   LocationSearchType.None);

            this.advancedList = this.layoutView.FindViewById<ListView>(Resource.Id.advanced_list);

            advancedAdapter = new SearchListAdapter(Resource.Layout.list_advanced_view,
                                                    Resource.Layout.list_search_view_divider,
                                                    new List<CombinedSearchResultView>(),
                                                    data.ShowMarketAreas);

            // The adapter is filled from the constructor's bundle before being attached.
            // DisplayData, called below, fills it again on the UI thread from the current bundle.
            advancedAdapter.AddAdvancedSearches(data.MarketAreas, data.ShowMarketAreas);

            advancedList.Adapter = advancedAdapter;

            advancedList.SetHeightBasedOnChildren();

            DisplayData();
            SetupEvents();
        }

        private void DisplayData()
        {
            // Everything, including reading data, happens inside the UI-thread post, so each
            // render uses whatever bundle is current when the post runs.
            ApplicationContext.Activity.RunOnUi(() =>
            {
                var ambientData = data.AmbientData;
                var settings = AuthContext.Settings;

                var item_header = layoutView.FindViewById<TextView>(Resource.Id.item_header_title);
                var item_header_subtitle = layoutView.FindViewById<TextView>(Resource.Id.item_header_subtitle);

                var item_header_button = layoutView.FindViewById<RelativeLayout>(Resource.Id.item_header);
                var item_header_divider = layoutView.FindViewById<View>(Resource.Id.item_header_divider);

                item_header_subtitle.Text = NearbyDescription;
                item_header.Text = NearbyPlace;
                item_header.Selected = true;

                // The header and its divider share one visibility: Visible only when a nearby
                // location exists, otherwise Invisible.
                item_header_button.Visibility = item_header_divider.Visibility = (ambientData?.NearbyLocation != null) ? ViewStates.Visible : ViewStates.Invisible;

                item_header_button.SetBackgroundResource(ApplicationTheme.Current.AmbientHeaderDrawableId);

                // Runs on every render, both at construction and after each Update.
                this.searchBuilder.Initialize();

                this.advancedAdapter.AddAdvancedSearches(data.MarketAreas, data.ShowMarketAreas);
                this.advancedList.SetHeightBasedOnChildren();
            });
        }

        public override void Update(AmbientFragmentBundle data)
        {
            this.data = data;
            DisplayData();
        }

        private void SetupEvents()
        {
            layoutView.FindViewById<RelativeLayout>(Resource.Id.item_header).Click += (sender, e) =>
            {
                ApplicationContext.Activity.WaitForTask(
                    TaskActionsDroid.LogExceptions(Task.Run(async () =>
                    {
                        await PropertySearchHelper.ExecuteSearchByRadiusAsync($"{NearbyDescription} {NearbyPlace}");
                    })),
                    "Searching for properties...",
                    "Error searching for properties");
            };

            advancedList.ItemClick += (sender, e) =>
            {
                // The clicked row is taken from the adapter's Results by position and passed to
                // SearchClick, which ignores null entries.
                var search = advancedAdapter.Results[e.Position];

                SearchClick(search);
            };
        }

        /// <summary>
        /// Chooses the action from the entry's type: three types are handled locally or by
        /// navigation, and any other type runs a search.
        /// </summary>
        private void SearchClick(CombinedSearchResultView search)
        {
            if (search == null)
                return;

            switch (search.Type)
            {
                case CombinedSearchResultType.MarketAreas:
                    {
                        // The flag is flipped on the bundle itself, so a later Update that keeps
                        // this bundle renders with the same expanded or collapsed state.
                        data.ShowMarketAreas = !data.ShowMarketAreas;

                        this.advancedAdapter.AddAdvancedSearches(data.MarketAreas, data.ShowMarketAreas);
                        this.advancedList.SetHeightBasedOnChildren();

                        break;
                    }

                case CombinedSearchResultType.ManageMarketAreas:
                    {
                        var context = NavigationContext.Default();

                        // The market areas screen gets the current bundle's MarketAreas list.
                        context.Data.PutObject(UIConstants.FragmentDataKeyName, new SearchAdvancedMarketAreasFragmentBundle
                        {
                            MarketAreas = this.data.MarketAreas
                        });

                        NavigationHelper.Redirect<SearchAdvancedMarketAreasFragment>(context);

                        break;
                    }
                case CombinedSearchResultType.ChangeSearchDefaults:
                    {
                        var settings = SearchCriteriaSettings.Get();

                        NavigationContext context = NavigationContext.Default();
                        // AddInsteadOfReplace is set so the filter screen opens on top of this
                        // one. SavingUserDefaults marks the settings as defaults rather than a
                        // one-off search.
                        context.AddInsteadOfReplace = true;

                        context.Data.PutObject(UIConstants.FragmentDataKeyName, new PropertyFilterFragmentBundle
                        {
                            Settings = settings,
                            SavingUserDefaults = true
                        });

                        NavigationHelper.Redirect<PropertyFilterFragment>(context);
                        break;
                    }

                default:
                    {
                        CancellationTokenSource cancellationTokenSource = new CancellationTokenSource();

                        ApplicationContext.Activity.WaitForTask(
                            TaskActionsDroid.LogExceptions(Task.Run(async () =>
                            {
                                // Any other entry type runs its own search, and the token lets the
                                // waiting UI cancel it before it starts.
                                await PropertySearchHelper.SearchAsync(search);
                            }, cancellationTokenSource.Token)),
                            "Searching...",
                            "Error retrieving search results",
                            cancellationTokenSource: cancellationTokenSource);
                        break;
                    }
            }
        }

        /// <summary>
        /// Passes activity results through to the search builder, which handles the voice request
        /// code given in the constructor.
        /// </summary>
        public void HandleVoiceCommandResult(int requestCode, Result resultCode, Intent data)
        {
            this.searchBuilder.HandleVoiceCommandResult(requestCode, resultCode, data);
        }

        /// <summary>
        /// Same text rule as in AmbientSearchIndicatorBuilder: empty without a nearby location,
        /// otherwise the radius with "mile" only when it equals 1.
        /// </summary>
        private string NearbyDescription => data.AmbientData?.NearbyLocation == null
                                            ? ""
                                            : $@"Properties within {AuthContext.Settings.SearchRadiusInMiles.ToString().Replace(".0", "")} {(AuthContext.Settings.SearchRadiusInMiles == 1 ? "mile" : "miles")} of me in:";

        private string NearbyPlace => data.AmbientData?.NearbyLocation?.Description ?? string.Empty;
    }

    #endregion
}
