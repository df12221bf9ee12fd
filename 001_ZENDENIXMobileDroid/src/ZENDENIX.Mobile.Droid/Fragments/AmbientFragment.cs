/*
 * Drives the swipeable home screen: a looping pager of ambient pages built on AmbientPagerAdapter,
 * with a circle page indicator and custom action-bar buttons. The base class loads ambient data
 * for a location. This subclass adds a market-areas load, builds the adapter on the first Display
 * and updates it on later ones, and keeps the selected page in the bundle so it can be restored
 * when the fragment is recreated. Message-hub subscriptions trigger refreshes, page resets and
 * settings refreshes. The location subscription exists only between OnResume and OnPause, under a
 * fixed key. A long press on the home button saves the current page as the default, both locally
 * and through the users SDK.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Widget;
using AndroidX.SwipeRefreshLayout.Widget;
using AndroidX.ViewPager.Widget;
using ZENDENIX.Mobile.Droid.Adapters;
using ZENDENIX.Mobile.Shared;
using static ZENDENIX.Mobile.Shared.AmbientEnums;
using static ZENDENIX.Mobile.Shared.CommonEnums;
using ZENDENIX.Mobile.Shared.Sdk;

namespace ZENDENIX.Mobile.Droid.Fragments
{
    public class AmbientFragment : AmbientFragmentBase
    {
        // ========================================================================
        // Member Data
        // ========================================================================
        private const string LOCATION_TOKEN_KEY = "location-token-key";
        private LoopViewPager viewPager;
        private CirclePageIndicator indicator;
        private AmbientPagerAdapter adapter;
        /// <summary>
        /// Page order from AmbientPagerAdapter.GetVisiblePages, filled lazily by VisiblePages and
        /// never reset here; pager positions are turned into pages through this list.
        /// </summary>
        private List<AmbientPage> visiblePages;
        /// <summary>
        /// True only when the fragment is rebuilt from saved state with a page already selected;
        /// OnResume then restores that page on the adapter.
        /// </summary>
        private bool maintainPagerPosition;

        // ========================================================================
        // Creation/Destruction
        // ========================================================================

        protected override void Initialize(Bundle savedInstanceState)
        {
            base.Initialize(savedInstanceState);

            viewPager = layoutView.FindViewById<LoopViewPager>(Resource.Id.ambientViewPager);
            indicator = layoutView.FindViewById<CirclePageIndicator>(Resource.Id.ambientCirclePageIndicator);
            // SelectedIndex starts at -1 in the bundle and is set by the page listener, so a value
            // above -1 means a page was chosen before the state was saved.
            maintainPagerPosition = savedInstanceState != null && data.SelectedIndex > -1;
            SetupEvents();
        }

        public override void SubscribeToMessages()
        {
            base.SubscribeToMessages();

            // Resets the pager on the UI thread, to the page named in the message if one is given
            // and otherwise to the default page. Both calls pass false, whereas the home-button
            // tap passes true.
            Subscriptions.Add<AmbientResetDefaultPageMessage>(m => RunOnUi(() =>
            {
                if (adapter != null)
                {
                    if (m.VisiblePage != null)
                    {
                        adapter.UpdatePosition(m.VisiblePage.Value, false);
                    }
                    else
                    {
                        adapter.ResetToDefaultPosition(false);
                    }
                }
            }));

            // Drops the cached ambient data before Refresh, so the reload does not get the old
            // cached results.
            Subscriptions.Add<AmbientRefreshMessage>(m =>
            {
                AmbientUtilities.InvalidateCache();
                Refresh();
            });

            Subscriptions.Add<FragmentRefreshMessage>(m =>
            {
                // Clearing MarketAreas makes RefreshRequired true, so the next refresh check
                // reloads the market areas.
                if (m.Content == RefreshType.MarketAreaChanged)
                {
                    data.MarketAreas = null;
                }
            });

            Subscriptions.Add<PropertyModeRefreshMessage>(m =>
            {
                // ResetAndRefresh clears the pager adapter and the loaded data, and then settings
                // are refreshed on the UI thread. The base class also listens for this message, to
                // repaint the background.
                ResetAndRefresh();

                RunOnUi(() =>
                {
                    SettingsHelper.Refresh();
                });
            });
        }

        private void SetupEvents()
        {
            var createReportTextView = layoutView.FindViewById<TextView>(Resource.Id.createReportTextView);
            var recentTextView = layoutView.FindViewById<TextView>(Resource.Id.recentTextView);
            var savedTextView = layoutView.FindViewById<TextView>(Resource.Id.savedTextView);

            // Handlers are attached only when all three text views exist in the layout; if any one
            // is missing, none of them is wired.
            if (createReportTextView != null && recentTextView != null && savedTextView != null)
            {
                createReportTextView.Click += (sender, e) => 
                {
                    // With no ambient data loaded there is no page location, so the report starts
                    // with no description and no place id.
                    if (data.AmbientData == null)
                    {
                        ReportHelper.CreateReport(null, null, null, null, null, "Ambient");
                        Analytics.Event(new AnalyticsEvent("Ambient Create Report Viewed"), true);
                        return;
                    }

                    // The pager position indexes visiblePages directly. A description and place id
                    // are taken only when the selected page is NearbyProperties or MarketData and
                    // that page has a location; otherwise both stay null.
                    var currentSelectedPage = visiblePages[viewPager.CurrentItem];
                    var isNearby = currentSelectedPage == AmbientPage.NearbyProperties && data.AmbientData.NearbyLocation != null;
                    var isMarketData = currentSelectedPage == AmbientPage.MarketData && data.AmbientData.MarketDataLocation != null;
                    var description = isNearby ? data.AmbientData.NearbyLocation.Description : (isMarketData ? data.AmbientData.MarketDataLocation.Description : null);
                    var placeId = isNearby ? data.AmbientData.NearbyLocation.PlaceId : isMarketData ? data.AmbientData.MarketDataLocation.PlaceId : null;

                    ReportHelper.CreateReport(null, description, placeId, null, null, "Ambient");
                    Analytics.Event(new AnalyticsEvent("Ambient Create Report Viewed"), true);
                };

                recentTextView.Click += (sender, e) => NavigationHelper.Redirect<RecentActivityFragment>();

                savedTextView.Click += (sender, e) => NavigationHelper.Redirect<SavedFragment>();
            }
        }


        protected override List<DataTask> BuildDataTasks()
        {
            var taskList = new List<DataTask>();

            // When GpsHelper.PromptIfNoLocationOnce returns false, an empty list is returned, so
            // neither the base ambient-data task nor the market-areas task runs.
            if (!GpsHelper.PromptIfNoLocationOnce())
            {
                return taskList;
            }

            taskList = base.BuildDataTasks();

            // The request starts here, when the list is built, and TaskFactory just hands back the
            // running task. A null result is stored as an empty list, so MarketAreas stays
            // non-null and RefreshRequired stops asking for a reload.
            var marketAreasTask = DataSdk.MarketAreas.GetMarketAreasAsync(cts.Token);
            taskList.Add(new DataTask 
            { 
                TaskFactory = () => marketAreasTask, 
                Success = () =>
                {
                    data.MarketAreas = marketAreasTask.Result ?? new List<MarketAreaModel>();
                }
            });

            return taskList;
        }

        protected override void Display()
        {
            // A null adapter means either the first display or a ResetAndRefresh, which sets the
            // adapter to null. In that case a new adapter is built from the bundle, the listeners
            // are attached and the default page is shown. Otherwise the existing adapter only
            // receives the new data.
            if (viewPager.Adapter == null)
            {
                viewPager.Adapter = adapter = new AmbientPagerAdapter(layoutView, data);
                SetupViewPagerListeners();
                adapter.ResetToDefaultPosition(false);
            }
            else
            {
                adapter.Update(data);
                UpdateActionBarHomeIcon();
            }
        }

        public override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            // Passes activity results to the adapter's search builder, when there is one, before
            // the base handling, so voice-search results reach it.
            if(adapter != null && adapter.SearchBuilder != null)
            {
                adapter.SearchBuilder.HandleVoiceCommandResult(requestCode, resultCode, data);
            }

            base.OnActivityResult(requestCode, resultCode, data);
        }

        private void SetupViewPagerListeners()
        {
            // Guarded by OuterPageChangeListener being null. The delegating listener then passes
            // each page change to both the fragment's own listener and the indicator.
            if (viewPager.OuterPageChangeListener == null)
            {
                var delegatingPageChangedListener = new DelegatingPageChangedListener();
                delegatingPageChangedListener.AddPageChangeListener(new AmbientViewPagerChangeListener(this));
                delegatingPageChangedListener.AddPageChangeListener(indicator);

                indicator.SetViewPager(viewPager);
                viewPager.AddOnPageChangeListener(delegatingPageChangedListener);
            }
        }

        public override void ResetAndRefresh()
        {
            // Drops the adapter on the UI thread so that the next Display builds a new one; the
            // base reset then clears the data and reloads.
            RunOnUi(() =>
            {
                viewPager.Adapter = null;
            });

            base.ResetAndRefresh();
        }

        // ========================================================================
        // Lifecycle Methods
        // ========================================================================
        public override void OnResume()
        {
            base.OnResume();

            // Any earlier location subscription is removed first, so a second resume cannot leave
            // two handlers registered.
            Subscriptions.RemoveAndDispose(LOCATION_TOKEN_KEY);
            Subscriptions.Add<LocationChangedMessage>(LOCATION_TOKEN_KEY, m =>
            {
                // The new location is always stored. A refresh happens only when no load is
                // running and auto-refresh is on, which is the bundle's default.
                data.Location = m.Content;

                if (isLoading || !data.AutoRefreshEnabled)
                {
                    return;
                }

                Refresh(m.Content);
            });

            // Brings back the page saved in SelectedIndex when the fragment was restored from
            // saved state.
            if (adapter != null && maintainPagerPosition)
            {
                adapter.UpdateVisibleItem(data.SelectedIndex);
            }
        }

        public override void OnPause()
        {
            // Location changes are ignored while paused; the handler is added again on the next
            // resume.
            Subscriptions.RemoveAndDispose(LOCATION_TOKEN_KEY);
            base.OnPause();
        }

        // ========================================================================
        // Member Methods
        // ========================================================================

        protected override void UpdateActionBarView(ActionBar actionBar)
        {
            actionBar.SetCustomView(Resource.Layout.ActionBarAmbientSwipe);
        }

        protected override void SetupDefaultActionBarEvents(ActionBar actionBar)
        {
            SetupDefaultActionBarEvents(actionBar, false);
        }

        protected override void SetupCustomActionBarEvents(ActionBar actionBar)
        {
            if (actionBar == null || actionBar.CustomView == null)
            {
                return;
            }

            var actionBarView = actionBar.CustomView;
            var ambientSettingsButton = actionBarView.FindViewById<ImageButton>(Resource.Id.ambientSettingsButton);
            var ambientNearbySearchButton = actionBarView.FindViewById<ImageButton>(Resource.Id.ambientNearbySearchButton);
            var defaultPageButton = actionBarView.FindViewById<ImageButton>(Resource.Id.ambientDefaultPageButton);

            UpdateActionBarHomeIcon();
            // The settings icon depends on whether the user settings still hold their default
            // values.
            ambientSettingsButton.SetImageResource(AuthContext.Settings.HasDefaultValues() 
                ? Resource.Drawable.ic_refresh_white_18dp 
                : Resource.Drawable.ic_wrench_off_white_18dp);

            ambientSettingsButton.Click += (sender, e) =>
            {
                if (!SettingsHelper.IsOpen)
                {
                    SettingsHelper.Open();
                }
                else
                {
                    SettingsHelper.Close();
                }
            };
            
            ambientNearbySearchButton.Click += (sender, e) =>
            {
                // Runs the radius search off the UI thread. The activity waits on it with the
                // given progress and error texts, and exceptions are logged.
                ApplicationContext.Activity.WaitForTask(TaskActionsDroid.LogExceptions(Task.Run(async () =>
                {
                    await PropertySearchHelper.ExecuteSearchByRadiusAsync(RedirectPropertySearchCommand.Instance);
                })), "Searching for properties...", "Error searching for properties");
            };

            defaultPageButton.Click += (sender, e) =>
            {
                if (adapter != null)
                {
                    adapter.ResetToDefaultPosition(true);
                }
            };

            // Saves the current page as the default home page. The setting is written to the
            // client settings, then saved through DataSdk.Users as a quoted integer string: a page
            // value of 2 is sent as "2" with the quotes. Afterwards, on the UI thread, the adapter
            // gets the new settings, settings and the home icon are refreshed, and a confirmation
            // is shown.
            defaultPageButton.LongClick += (sender, e) =>
            {
                var settings = AuthContext.Settings;
                settings.AmbientDefaultPage = GetAtPosition(viewPager.CurrentItem).Value;

                Activity.WaitForTask(TaskActionsDroid.LogExceptions(Task.Run(async () =>
                {
                    settings.SaveClientSettings();
                    await DataSdk.Users.SaveSettingAsync("AmbientDefaultPage", $"\"{(int)settings.AmbientDefaultPage}\"", PropertyMode);
                    
                    RunOnUi(() =>
                    {
                        if (adapter != null)
                        {
                            adapter.UserSettings = settings;
                            adapter.NotifyDataSetChanged();
                        }

                        SettingsHelper.Refresh();
                        UpdateActionBarHomeIcon();
                        
                        ApplicationContext.Activity.NotificationDialogBuilder()
                            .Ok(Resource.Drawable.ic_check_circle_white_18dp, "Default homepage set", ToastLength.Short);
                    });
                })), "Saving default homepage...", "Error saving default homepage");
            };
        }

        /// <summary>
        /// Shows the filled home icon when the current page is the saved default and the outline
        /// variant otherwise. It returns early when the activity, action bar, custom view, button
        /// or pager is missing.
        /// </summary>
        private void UpdateActionBarHomeIcon()
        {
            var settings = AuthContext.Settings;
            var activity = Activity;

            if (activity == null || activity.ActionBar == null || activity.ActionBar.CustomView == null)
            {
                return;
            }

            var defaultPageButton = activity.ActionBar.CustomView.FindViewById<ImageButton>(Resource.Id.ambientDefaultPageButton);
            if (defaultPageButton == null || viewPager == null)
            {
                return;
            }

            // The pager position is reduced modulo the page count: with three pages, position 4
            // maps to page index 1.
            var current = GetAtPosition(viewPager.CurrentItem % VisiblePages.Count);
            defaultPageButton.SetImageResource(settings.AmbientDefaultPage == current
                ? Resource.Drawable.ic_home_white_18dp
                : Resource.Drawable.ic_home_variant_white_18dp);
        }

        /// <summary>
        /// Returns null instead of indexing when the position is not below the number of visible
        /// pages; with 3 pages, position 3 gives null.
        /// </summary>
        public AmbientPage? GetAtPosition(int position)
        {
            if (VisiblePages.Count <= position)
            {
                return null;
            }

            return VisiblePages[position];
        }

        public List<AmbientPage> VisiblePages 
        {
            get
            {
                if (visiblePages == null)
                {
                    visiblePages = AmbientPagerAdapter.GetVisiblePages();
                }
                return visiblePages;
            }
        }

        /// <summary>
        /// Adds missing market areas to the base conditions, so clearing MarketAreas forces a
        /// reload.
        /// </summary>
        protected override bool RefreshRequired
        {
            get
            {
                return base.RefreshRequired || data.MarketAreas == null;
            }
        }

        

        /// <summary>
        /// Keeps the action bar in step with the pager. It makes sure the custom view exists,
        /// updates the home icon, stores the position for restore, and logs a screen-view analytics
        /// event with the page name.
        /// </summary>
        internal class AmbientViewPagerChangeListener : ViewPager.SimpleOnPageChangeListener
        {
            private readonly AmbientFragment fragment;

            public AmbientViewPagerChangeListener(AmbientFragment fragment)
            {
                this.fragment = fragment;
            }

            public override void OnPageSelected(int position)
            {
                var activity = ApplicationContext.Activity;
                if (activity != null && activity.ActionBar != null)
                {
                    if (activity.ActionBar.CustomView == null)
                    {
                        fragment.UpdateActionBarView(activity.ActionBar);
                    }

                    fragment.UpdateActionBarHomeIcon();
                    // OnResume reads this value later when maintainPagerPosition is set. It is
                    // stored only when an activity with an action bar exists.
                    fragment.Data.SelectedIndex = position;
                }

                fragment.Analytics.Event(new AnalyticsEvent
                {
                    Action = "Ambient Screen Viewed",
                    Attributes = new Dictionary<string, string>
                    {
                        { "Screen", fragment.GetAtPosition(position).ToString() }
                    }
                }, true);
            }
        }
    }
}
