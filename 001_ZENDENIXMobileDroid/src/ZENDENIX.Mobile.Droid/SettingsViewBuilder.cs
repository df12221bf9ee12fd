/*
 * Builds a test settings screen that edits a cloned copy of the user's settings. Tabs choose the
 * API environment, a toggle and four seek bars adjust values, and buttons reset a group of values
 * or clear the cache. Every edit sets IsDirty. Populate pushes the clone's values into the
 * controls with manualUpdate set, so the slider handlers refresh labels without writing back. Save
 * copies the switch states and stores client and server settings on a background task. Saved then
 * runs on the UI thread: if the environment changed, it resets services and logs out; otherwise it
 * restarts location updates and refreshes the visible data.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;
using ZENDENIX.Mobile.Droid.Activities;
using ZENDENIX.Mobile.Droid.Adapters;
using ZENDENIX.Mobile.Droid.Controls;
using ZENDENIX.Mobile.Droid.Fragments;
using ZENDENIX.Mobile.Shared;
using static ZENDENIX.Mobile.Shared.CommonEnums;

namespace ZENDENIX.Mobile.Droid
{
    public class TestSettingsViewBuilder : SettingsViewBuilderBase
    {
        /// <summary>
        /// Edits go to this clone, so AuthContext.Settings stays unchanged until Save persists it.
        /// </summary>
        private UserSettings settings;
        /// <summary>
        /// The environment as it was at construction; Saved compares against it to decide whether a
        /// logout is needed.
        /// </summary>
        private BuildEnvironment? originalEnvironment;

        public TestSettingsViewBuilder()
        {
            this.settings = AuthContext.Settings.Clone();
            this.originalEnvironment = this.settings.ApiEnvironment;
        }

        /// <summary>
        /// Inflates and wires the view only on the first call; later calls return the same view.
        /// Populate is not called here, so the caller must fill in the values. SetupTabs and the
        /// others depend on view already being set.
        /// </summary>
        public View Create()
        {
            if (this.view == null)
            {
                LayoutInflater inflator = (LayoutInflater)ApplicationContext.Activity.GetSystemService(Context.LayoutInflaterService);
                this.view = inflator.Inflate(Resource.Layout.test_settings, null);

                this.SetupTabs();

                this.SetupEvents();
                this.BuildSwitches();
                this.BuildBars();
            }

            return this.view;
        }

        private void SetupTabs()
        {
            TabManager tabManager = new TabManager(
                (index, tabType) =>
                {
                    // Tab indexes follow the AddTab order below: 0 is Prod, 1 is Test, 2 is Dev.
                    // This mapping, the AddTab calls and the initial selection switch must stay in
                    // the same order.
                    switch (index)
                    {
                        case 0:
                        {
                            this.settings.ApiEnvironment = BuildEnvironment.Prod;
                            this.IsDirty = true;
                            break;
                        }

                        case 1:
                        {
                            this.settings.ApiEnvironment = BuildEnvironment.Test;
                            this.IsDirty = true;
                            break;
                        }

                        case 2:
                        {
                            this.settings.ApiEnvironment = BuildEnvironment.Dev;
                            this.IsDirty = true;
                            break;
                        }
                    }
                });

            tabManager.AddTab(new Tab { ButtonView = this.view.FindViewById<Button>(Resource.Id.settingEnvironmentProductionButton) });
            tabManager.AddTab(new Tab { ButtonView = this.view.FindViewById<Button>(Resource.Id.settingEnvironmentStageButton) });
            tabManager.AddTab(new Tab { ButtonView = this.view.FindViewById<Button>(Resource.Id.settingEnvironmentDevelopmentButton) });

            int visibleTab;
            switch (this.settings.ApiEnvironment)
            {
                case BuildEnvironment.Test: visibleTab = 1; break;
                case BuildEnvironment.Prod: visibleTab = 0; break;
                // Any environment other than Test or Prod, including null, shows the Dev tab.
                default: visibleTab = 2; break;
            }

            tabManager.UpdateVisibleTab(visibleTab);
        }

        private void SetupEvents()
        {
            Button resetTestSettingsButton = this.view.FindViewById<Button>(Resource.Id.settingResetTestSettingsButton);
            resetTestSettingsButton.Click += (sender, e) =>
            {
                // Values are reset by property name as strings, so these names must match the
                // settings' property names exactly.
                this.settings.ResetToDefaultValue("SearchResultsShowPolygons");
                this.settings.ResetToDefaultValue("AmbientDataRefreshFrequencyInMinutes");
                this.settings.ResetToDefaultValue("AmbientDataRefreshDistanceThresholdInMiles");
                this.settings.ResetToDefaultValue("SearchResultsPageSize");
                this.settings.ResetToDefaultValue("ReportStatusPollingFrequencyInSeconds");

                // Populate clears IsDirty at its end, so the flag is set again afterwards to
                // record the reset as an unsaved change.
                this.Populate(this.view);

                this.IsDirty = true;
            };

            Button clearCacheButton = this.view.FindViewById<Button>(Resource.Id.settingClearCacheButton);
            clearCacheButton.Click += (sender, e) =>
            {
                // The cache is cleared right away and the user is logged out next, alongside the
                // notification dialog.
                ServiceLocator.Get<ICacheService>().Clear();

                ActivityExtensions.NotificationDialogBuilder(ApplicationContext.Activity).Ok("The cache has been cleared");

                NavigationHelper.Logout();
            };
        }

        /// <summary>
        /// Registers the single polygon toggle; SetupSwitches in the base class wires it. Its value
        /// reaches the clone only through SetSetting or through PopulateSettingFromSwitchView
        /// during Save.
        /// </summary>
        public override void BuildSwitches()
        {
            this.switches = new List<SettingsSwitch>
            {
                new SettingsSwitch
                {
                    Input = this.view.FindViewById<CustomToggleSwitch>(Resource.Id.testSettingToggleShowPolygonsOnSearch),
                    GetSetting = () => settings.SearchResultsShowPolygons,
                    SetSetting = (value) => { settings.SearchResultsShowPolygons = value; this.IsDirty = true; }
                }
            };

            this.SetupSwitches();
        }

        private void BuildBars()
        {
            SeekBar dataUpdatesEveryBar = this.view.FindViewById<SeekBar>(Resource.Id.testSettingSliderUpdateDataEvery);
            dataUpdatesEveryBar.SetOnTouchListener(new SettingsSliderListener());
            TextView dataUpdatesEveryBarValue = this.view.FindViewById<TextView>(Resource.Id.testSettingSliderUpdateDataEveryValue);
            // Progress runs from 0 to 29 and maps to 1 to 30 minutes; for example, progress 4
            // gives 5 mins.
            dataUpdatesEveryBar.Max = 29;

            dataUpdatesEveryBar.ProgressChanged += (sender, e) =>
            {
                int progress = e.Progress + 1;

                // During Populate, manualUpdate is set, so the handler only refreshes the label
                // and thumb instead of writing the slider value back into the settings.
                if (!this.manualUpdate)
                {
                    this.settings.AmbientDataRefreshFrequencyInMinutes = progress;
                }

                bool isDefaultValue = this.settings.IsDefaultValue<double>("AmbientDataRefreshFrequencyInMinutes");

                dataUpdatesEveryBarValue.Text = progress.ToString() + (progress is 1 ? " min" : " mins");
                dataUpdatesEveryBar.ProgressDrawable = ResourceHelper.GetDrawable(Resource.Drawable.seekbar_fill);
                // The thumb uses the changed drawable whenever the stored value differs from its
                // default.
                dataUpdatesEveryBar.SetThumb(ResourceHelper.GetDrawable(isDefaultValue ? Resource.Drawable.seekbar_thumb : Resource.Drawable.seekbar_thumb_changed));

                this.IsDirty = true;
            };

            SeekBar locationUpdatesEveryBar = this.view.FindViewById<SeekBar>(Resource.Id.testSettingSliderUpdateLoationEvery);
            locationUpdatesEveryBar.SetOnTouchListener(new SettingsSliderListener());
            TextView locationUpdatesEveryBarValue = this.view.FindViewById<TextView>(Resource.Id.testSettingSliderUpdateLoationEveryValue);
            // Progress runs from 0 to 19 and maps to 0.5 to 10 miles in half-mile steps; for
            // example, progress 3 gives 3 / 2 + 0.5 = 2.0 miles, and only progress 1 reads "1
            // mile".
            locationUpdatesEveryBar.Max = 19;

            locationUpdatesEveryBar.ProgressChanged += (sender, e) =>
            {
                decimal progress = (decimal)e.Progress / 2.0M + 0.5M;

                if (!this.manualUpdate)
                {
                    this.settings.AmbientDataRefreshDistanceThresholdInMiles = progress;
                }

                bool isDefaultValue = this.settings.IsDefaultValue<double>("AmbientDataRefreshDistanceThresholdInMiles");

                locationUpdatesEveryBarValue.Text = progress.ToString() + (progress == 1M ? " mile" : " miles");
                locationUpdatesEveryBar.ProgressDrawable = ResourceHelper.GetDrawable(Resource.Drawable.seekbar_fill);
                locationUpdatesEveryBar.SetThumb(ResourceHelper.GetDrawable(isDefaultValue ? Resource.Drawable.seekbar_thumb : Resource.Drawable.seekbar_thumb_changed));

                this.IsDirty = true;
            };

            SeekBar searchPageSizeBar = this.view.FindViewById<SeekBar>(Resource.Id.testSettingSliderSearchPageSize);
            searchPageSizeBar.SetOnTouchListener(new SettingsSliderListener());
            TextView searchPageSizeBarValue = this.view.FindViewById<TextView>(Resource.Id.testSettingSliderSearchPageSizeValue);
            // Progress runs from 0 to 9 and maps to page sizes 10 to 100 in steps of 10; for
            // example, progress 4 gives 50.
            searchPageSizeBar.Max = 9;

            searchPageSizeBar.ProgressChanged += (sender, e) =>
            {
                int progress = (e.Progress * 10) + 10;

                if (!this.manualUpdate)
                {
                    this.settings.SearchResultsPageSize = progress;
                }

                bool isDefaultValue = this.settings.IsDefaultValue<int>("SearchResultsPageSize");

                searchPageSizeBarValue.Text = progress.ToString();
                searchPageSizeBar.ProgressDrawable = ResourceHelper.GetDrawable(Resource.Drawable.seekbar_fill);
                searchPageSizeBar.SetThumb(ResourceHelper.GetDrawable(isDefaultValue ? Resource.Drawable.seekbar_thumb : Resource.Drawable.seekbar_thumb_changed));

                this.IsDirty = true;
            };

            SeekBar checkReportsEveryBar = this.view.FindViewById<SeekBar>(Resource.Id.testSettingSliderCheckReportsEvery);
            checkReportsEveryBar.SetOnTouchListener(new SettingsSliderListener());
            TextView checkReportsEveryBarValue = this.view.FindViewById<TextView>(Resource.Id.testSettingSliderCheckReportsEveryValue);
            // Progress runs from 0 to 59 and maps to 1 to 60 minutes, stored in seconds; for
            // example, progress 1 gives 2 mins, saved as 120.
            checkReportsEveryBar.Max = 59;

            checkReportsEveryBar.ProgressChanged += (sender, e) =>
            {
                int progress = e.Progress + 1;

                if (!this.manualUpdate)
                {
                    // The multiplication by 60 here is undone by the division by 60 in Populate.
                    this.settings.ReportStatusPollingFrequencyInSeconds = progress * 60;
                }

                bool isDefaultValue = this.settings.IsDefaultValue<int>("ReportStatusPollingFrequencyInSeconds");

                checkReportsEveryBarValue.Text = progress.ToString() + (progress is 1 ? " min" : " mins");
                checkReportsEveryBar.ProgressDrawable = ResourceHelper.GetDrawable(Resource.Drawable.seekbar_fill);
                checkReportsEveryBar.SetThumb(ResourceHelper.GetDrawable(isDefaultValue ? Resource.Drawable.seekbar_thumb : Resource.Drawable.seekbar_thumb_changed));

                this.IsDirty = true;
            };
        }

        /// <summary>
        /// Applies the reverse of each slider's mapping. A distance of 2.5 gives progress 2.5 * 2 -
        /// 1 = 4. A page size of 35 gives 35 / 10 - 1 = 2 by integer division. A polling time of 90
        /// seconds gives 1 minute and progress 0. Each label is written after its slider, so the
        /// label shows the stored value rather than the slider's rounded one.
        /// </summary>
        public void Populate(View view)
        {
            this.manualUpdate = true;

            view.FindViewById<TextView>(Resource.Id.testSettingsBuildInfoValue).Text = PackageHelper.BuildInformation;
            view.FindViewById<TextView>(Resource.Id.testSettingsBuildDateValue).Text = PackageHelper.ApkBuildDate.ToString("MMMMM dd, yyyy");

            { var control = view.FindViewById<SeekBar>(Resource.Id.testSettingSliderUpdateDataEvery); control.Progress = (int)(this.settings.AmbientDataRefreshFrequencyInMinutes - 1d); }
            { var control = view.FindViewById<TextView>(Resource.Id.testSettingSliderUpdateDataEveryValue); control.Text = this.settings.AmbientDataRefreshFrequencyInMinutes + (this.settings.AmbientDataRefreshFrequencyInMinutes == 1d ? " min" : " mins"); }
            { var control = view.FindViewById<SeekBar>(Resource.Id.testSettingSliderUpdateLoationEvery); control.Progress = (int)(this.settings.AmbientDataRefreshDistanceThresholdInMiles * 2M - 1M); }
            { var control = view.FindViewById<TextView>(Resource.Id.testSettingSliderUpdateLoationEveryValue); control.Text = this.settings.AmbientDataRefreshDistanceThresholdInMiles + (this.settings.AmbientDataRefreshDistanceThresholdInMiles == 1M ? " mile" : " miles"); }
            { var control = view.FindViewById<SeekBar>(Resource.Id.testSettingSliderSearchPageSize); control.Progress = this.settings.SearchResultsPageSize / 10 - 1; }
            { var control = view.FindViewById<TextView>(Resource.Id.testSettingSliderSearchPageSizeValue); control.Text = this.settings.SearchResultsPageSize.ToString(); }
            { var seconds = this.settings.ReportStatusPollingFrequencyInSeconds; var minutes = seconds / 60; var control = view.FindViewById<SeekBar>(Resource.Id.testSettingSliderCheckReportsEvery); control.Progress = minutes - 1; }
            { var seconds = this.settings.ReportStatusPollingFrequencyInSeconds; var minutes = seconds / 60; var control = view.FindViewById<TextView>(Resource.Id.testSettingSliderCheckReportsEveryValue); control.Text = minutes.ToString() + (minutes is 1 ? " min" : " mins"); }

            // Must run after Create has built the switches list, or the list is null.
            this.switches.ForEach(sw => sw.PopulateSwitchViewFromSetting());

            // Setting Progress can fire the handlers, which set IsDirty; clearing it here keeps a
            // fresh populate from counting as an edit.
            this.manualUpdate = false;
            this.IsDirty = false;
        }

        public void Save()
        {
            // Switch states are copied into the clone first, so the saved settings include the
            // toggle's current position.
            this.switches.ForEach(sw => sw.PopulateSettingFromSwitchView());

            ApplicationContext.Activity.WaitForTask(Task.Run(async () =>
            {
                this.settings.SaveClientSettings();

                // Save new settings
                await AuthContext.SaveUserSettingsAsync(settings.ServerSettings);

                // Saved touches views and fragments, so it is marshalled back onto the UI thread
                // after both saves finish.
                ApplicationContext.Activity.RunOnUi(this.Saved);
            }).LogExceptions(), "Saving test settings...", "Error saving test settings");
        }

        private void Saved()
        {
            ActivityBase activity = ApplicationContext.Activity;

            // An environment change resets the HTTP client configuration, cache and analytics and
            // then logs out, so nothing from the old environment carries over.
            if (this.originalEnvironment != this.settings.ApiEnvironment)
            {
                // Updated before the logout so that a later save on this builder compares against
                // the environment just saved.
                this.originalEnvironment = this.settings.ApiEnvironment;

                ServiceLocator.Get<IWebApiHttpClientFactory>().ResetConfiguration();
                ServiceLocator.Get<ICacheService>().Clear();
                ServiceLocator.Get<IAnalyticsService>().UpdateSettings();

                activity.RunOnUi(() => NavigationHelper.Logout());
            }
            else
            {
                // When the environment is the same, location updates restart with the ambient
                // thresholds so the new refresh distance and frequency take effect.
                ServiceLocator.Get<ILocationService>().RestartLocationUpdates(new LocationThresholdFactory().Ambient);

                if (!ScreenHelper.IsTablet)
                {
                    // Phones and tablets host different ambient fragments, each found by its
                    // type's full name as the tag; if none is found, nothing is refreshed.
                    if (ApplicationContext.Activity.FragmentManager.FindFragmentByTag(typeof(AmbientFragment).FullName) is AmbientFragmentBase ambientFragment)
                    {
                        ambientFragment.ResetAndRefresh();
                    }
                }
                else
                {
                    if (ApplicationContext.Activity.FragmentManager.FindFragmentByTag(typeof(TabletAmbientCompositeFragment).FullName) is TabletAmbientCompositeFragment tabletAmbientFragment)
                    {
                        tabletAmbientFragment.RequeryData();
                    }
                }

                // The polling service is asked to restart only when it is already running, so it
                // picks up the new polling frequency without being started by this save.
                if (ReportPollingService.IsRunning)
                {
                    ServiceLocator.Get<ITinyMessengerHub>()
                        .PublishAsync(new GenericTinyMessage<ServiceControlMessage>(this, new ServiceControlMessage { Service = ServiceType.ReportPollingService, Restart = true }));
                }

                // Re-reads the clone into the controls and clears IsDirty before the confirmation
                // is shown.
                this.Populate(this.view);

                ActivityExtensions.NotificationDialogBuilder(ApplicationContext.Activity).Ok("Your test settings have been updated");

                this.IsDirty = false;
            }
        }
    }
}
