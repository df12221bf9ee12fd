/*
 * Runs the map's floating actions menu: it opens and closes the menu with a sliding margin and a
 * dimming overlay, and it switches the map into traffic-count, drawing, map-type, parcel-boundary,
 * distance and travel-time modes. Entering a mode hides the header and footer overlays and
 * publishes a MapActionBarChangedMessage naming the active bar. Leaving a mode shows the overlays
 * again and publishes the Default bar. Shared state lives in the adapter's bundle and the user
 * settings. A second compass manager belongs to the menu, and the class swaps which compass is
 * visible as the menu opens and closes. Subclasses wire buttons through the Attach* methods and
 * override the parameterless ShowDistanceOptions and ShowTravelTimeOptions.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.Text;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using ZENDENIX.Mobile.Droid.Fragments;
using ZENDENIX.Mobile.Shared;
using ZENDENIX.Mobile.Shared.Sdk;
using ZENDENIX.Mobile.Droid.Activities;
using static ZENDENIX.Mobile.Shared.CommonEnums;
using static ZENDENIX.Mobile.Droid.UIEnums;
using static ZENDENIX.Mobile.Shared.AuthContext;
using static ZENDENIX.Mobile.Shared.CommonConstants;

namespace ZENDENIX.Mobile.Droid.Adapters
{
    public class MapActionsManagerBase
    {
        protected ITinyMessengerHub messageHub;
        protected IAnalyticsService analytics;
        protected DroidUserSettings settings;

        protected View layoutView;
        protected MapAdapter adapter;
        protected MapAdapterBundle bundle;
        /// <summary>
        /// The compass shown while the menu is open, bound to the menu's own up-to-date-location
        /// buttons; bundle.CompassManager is the one shown otherwise.
        /// </summary>
        protected MapCompassManager compassManager;

        /// <summary>
        /// Needs adapter.Bundle and its LayoutView to exist already, because every view lookup in
        /// this class goes through layoutView.
        /// </summary>
        public MapActionsManagerBase (MapAdapter adapter)
        {
            messageHub = ServiceLocator.Get<ITinyMessengerHub>();
            analytics = ServiceLocator.Get<IAnalyticsService>();
            settings = Settings as DroidUserSettings;

            this.adapter = adapter;
            bundle = adapter.Bundle;

            layoutView = bundle.LayoutView;
            compassManager = new MapCompassManager(
                layoutView,
                bundle,
                null,
                false,
                R.id.btnEnableUpToDateLocation,
                R.id.btnDisableUpToDateLocation
            );
        }

        /// <summary>
        /// Handlers are added with +=, so calling any Attach* method twice registers the handler
        /// twice and runs it twice per click.
        /// </summary>
        protected void AttachOpenCloseEvents()
        {
            layoutView.FindViewById<CachedImageView>(R.id.btn_map_actions).Click += (sender, e) => ShowMenu();

            layoutView.FindViewById<CachedImageView>(R.id.btnCollapseMapActions).Click += (sender, e) => HideMenu(false);
        }

        protected void AttachCompassEvents()
        {
            layoutView.FindViewById<ImageButton>(R.id.btnEnableUpToDateLocation).Click += (sender, e) => compassManager.ToggleMode();
            layoutView.FindViewById<ImageButton>(R.id.btnDisableUpToDateLocation).Click += (sender, e) => compassManager.ToggleMode();
        }

        /// <summary>
        /// Entering traffic mode logs analytics, closes the menu and its open button, hides
        /// overlays and publishes the Traffic bar. Leaving traffic mode restores the overlays and
        /// the Default bar. In both cases the adapter, overlay visibility, change-state pause flag,
        /// highlight and traffic details panel are then updated to match. With updateMarkers true,
        /// markers are replotted and traffic counts are loaded or removed.
        /// </summary>
        public virtual void ToggleTrafficCountsEnabled(bool enabled, bool updateMarkers = true)
        {
            var plugin = bundle.Plugin;
            if (enabled)
            {
                // "Type" is "Property" for a PropertyMapPlugin and "School" for any other plugin;
                // the same rule is used by every analytics event in this class.
                analytics.Event(new AnalyticsEvent {
                    Action = "Map Actions Traffic Enabled",
                    Attributes = new Dictionary<string, string>() {
                        { "Type", bundle.Plugin is PropertyMapPlugin ? "Property" : "School" },
                        { "Location", plugin.SearchDescription }
                    }
                });

                HideMenu(true);
                HideOverlays();
                messageHub.PublishAsync(new MapActionBarChangedMessage(this, PropertyMapActionBar.Traffic));
            }
            else
            {
                ShowOverlays();
                messageHub.PublishAsync(new MapActionBarChangedMessage(this, PropertyMapActionBar.Default));
            }

            // The adapter and the overlays receive the inverse flag, so passing enabled = true
            // hands them false.
            adapter.UpdateEnabled(!enabled);

            plugin.EventManager.UpdateOverlayVisibility(layoutView, !enabled);

            // Hide redo search
            if (enabled)
            {
                bundle.ChangeStateManager.ToggleRedoSearchButtonVisibility(false);
            }
            // The change-state manager stays paused for as long as traffic mode is on and resumes
            // when it is turned off.
            bundle.ChangeStateManager.IsPaused = enabled;
            if (plugin.GetHighlight() != null)
            {
                plugin.RemoveHighlight();
            }
            // The traffic details panel gets the flag itself, not its inverse, so it is visible
            // only in traffic mode.
            bundle.TrafficCountDetailsManager.UpdateVisibility(layoutView, enabled);
            if (!enabled)
            {
                plugin.EventManager.DeselectTrafficCount(layoutView);
            }
            if (ScreenHelper.IsTablet && enabled)
            {
                plugin.EventManager.SelectTrafficCount(layoutView, null);
            }

            if (updateMarkers) {
                if (enabled) {
                    plugin.MarkerManager.ReplotMarkers(false);
                    var trafficBounds = bundle.ChangeStateManager.Rectangle;
                    // If the change-state manager has no rectangle, no query runs and only the
                    // replot happens.
                    if (trafficBounds != null) {
                        // Runs the query off the UI thread while WaitForTask shows the loading
                        // text, with the error text for a failed task.
                        ApplicationContext.Activity.WaitForTask(
                            Task.Run(async () => {
                                await plugin.QueryTrafficCounts(trafficBounds);
                            }).LogExceptions(),
                            "Loading traffic counts...", "Error loading traffic counts"
                        );
                    }
                } else {
                    // On disable, counts are removed before the replot.
                    plugin.RemoveTrafficCounts();
                    plugin.MarkerManager.ReplotMarkers(false);
                }
            }
        }

        #region Draw

        protected void AttachDrawEvents()
        {
            layoutView.FindViewById<TextView>(R.id.btn_draw).Click += (sender, e) => EnableDraw();

            // Plain assignment replaces any earlier DrawingEnded callback. Finishing a drawing
            // calls the virtual DisableDraw, so a subclass override runs.
            bundle.Plugin.DrawManager.DrawingEnded = DisableDraw;
        }

        /// <summary>
        /// Works as a toggle. If drawing is on, it is turned off. If zoom is below 12, the user is
        /// asked to zoom in first. Otherwise drawing starts: the search-area polygon is removed,
        /// the menu and overlays are hidden and the Draw bar is published. Example: at zoom 11.5
        /// the dialog appears; at 12 or above drawing starts at once.
        /// </summary>
        public void EnableDraw()
        {
            analytics.Event(new AnalyticsEvent {
                Action = "Map Actions Draw Enabled",
                Attributes = new Dictionary<string, string>() {
                    { "Type", bundle.Plugin is PropertyMapPlugin ? "Property" : "School" }
                }
            });

            var markers = bundle.Plugin.MarkerManager;
            if ( bundle.MapView.IsDrawingModeEnabled)
            {
                DisableDraw();
            }
            else if (bundle.Map.CameraPosition.Zoom < 12f)
            {
                // Analytics has already logged "Draw Enabled" here, even though drawing only
                // starts if the user confirms the dialog.
                ZoomIn();
            }
            else
            {
                bundle.MapView.IsDrawingModeEnabled = true;
                markers.RemoveSearchAreaPolygon();
                HideMenu(true);
                HideOverlays();
                messageHub.PublishAsync(new MapActionBarChangedMessage(this, PropertyMapActionBar.Draw));
            }
        }

        private void ZoomIn()
        {
            ApplicationContext.Activity.CustomDialogBuilder().Show(new NotificationArgs
            {
                ImageResourceId = R.drawable.ic_warning,
                MessageResourceId = R.@string.map_zoom_in_draw,
                NegativeButtonText = "Cancel",
                PositiveButtonText = ApplicationContext.Activity.Resources.GetString(R.@string.map_zoom_in),
                PositiveAction = () =>
                {
                    // The map is checked when the button is pressed, since the dialog can be
                    // answered well after it was shown.
                    if (bundle.Map != null)
                    {
                        // 12.15 lies just above the 12 threshold checked in EnableDraw, so a later
                        // EnableDraw call at this zoom starts drawing without the prompt.
                        bundle.MovementManager.ToZoom(12.15);
                        bundle.MapView.IsDrawingModeEnabled = true;
                        bundle.Plugin.MarkerManager.RemoveSearchAreaPolygon();
                        HideMenu(true);
                        HideOverlays();
                        messageHub.PublishAsync(new MapActionBarChangedMessage(this, PropertyMapActionBar.Draw));
                    }
                }
            });
        }

        /// <summary>
        /// Removes the drawn polygon and leaves drawing mode. ShowOverlays also brings back the
        /// open button and the default compass.
        /// </summary>
        public virtual void DisableDraw()
        {
            bundle.Plugin.DrawManager.RemoveDrawingPolygon();

            bundle.MapView.IsDrawingModeEnabled = false;
            ShowOverlays();
            messageHub.PublishAsync(new MapActionBarChangedMessage(this, PropertyMapActionBar.Default));
        }

        #endregion

        #region Map View

        /// <summary>
        /// The button icon is set from the saved map type before any click can change it.
        /// </summary>
        protected void AttachMapViewEvents()
        {
            UpdateMapViewButton();
            layoutView.FindViewById<TextView>(R.id.btn_map_view).Click += (sender, e) => ShowMapViewOptions();

            layoutView.FindViewById<Button>(R.id.btn_map_type_standard).Click += (sender, e) => { ChangeMapView(MapType.Standard); HideMapViewOptions(); };
            layoutView.FindViewById<Button>(R.id.btn_map_type_satellite).Click += (sender, e) => { ChangeMapView(MapType.Satellite); HideMapViewOptions(); };
            // The terrain button selects MapType.Hybrid, and the terrain checkmark in
            // ShowMapViewOptions follows Hybrid as well.
            layoutView.FindViewById<Button>(R.id.btn_map_type_terrain).Click += (sender, e) => { ChangeMapView(MapType.Hybrid); HideMapViewOptions(); };
            layoutView.FindViewById<Button>(R.id.btn_map_type_cancel).Click += (sender, e) => HideMapViewOptions();
        }

        /// <summary>
        /// A checkmark is Visible only for the current map type; the others are Invisible, so they
        /// keep their space in the layout. The menu is closed without animation, and the open
        /// button stays.
        /// </summary>
        private void ShowMapViewOptions()
        {
            layoutView.FindViewById<ViewGroup>(R.id.map_view_options).SetBackgroundResource(Theme.MapActionsBackgroundColorId);
            layoutView.FindViewById<ViewGroup>(R.id.map_view_options).Visibility = ViewStates.Visible;
            layoutView.FindViewById<ImageView>(R.id.checkMapTypeStandard).Visibility = settings.MapDisplayMode == MapType.Standard ? ViewStates.Visible : ViewStates.Invisible;
            layoutView.FindViewById<ImageView>(R.id.checkMapTypeSatellite).Visibility = settings.MapDisplayMode == MapType.Satellite ? ViewStates.Visible : ViewStates.Invisible;
            layoutView.FindViewById<ImageView>(R.id.checkMapTypeTerrain).Visibility = settings.MapDisplayMode == MapType.Hybrid ? ViewStates.Visible : ViewStates.Invisible;

            HideOverlays();
            HideMenu(false, false);

            messageHub.PublishAsync(new MapActionBarChangedMessage(this, PropertyMapActionBar.MapView));
        }

        public void HideMapViewOptions()
        {
            layoutView.FindViewById<ViewGroup>(R.id.map_view_options).Visibility = ViewStates.Gone;

            ShowOverlays();
            messageHub.PublishAsync(new MapActionBarChangedMessage(this, PropertyMapActionBar.Default));
        }

        /// <summary>
        /// Saves the choice in the client settings only, then broadcasts the whole settings object
        /// in a MapSettingsChangedMessage.
        /// </summary>
        private void ChangeMapView(MapType mapType)
        {
            analytics.Event(new AnalyticsEvent {
                Action = "Map Actions Map View Updated",
                Attributes = new Dictionary<string, string>() {
                    { "Type", bundle.Plugin is PropertyMapPlugin ? "Property" : "School" },
                    { "Map Type", mapType.ToString() }
                }
            });

            settings.MapDisplayMode = mapType;
            settings.SaveClientSettings();

            UpdateMapViewButton();

            messageHub.PublishAsync(new MapSettingsChangedMessage(this, settings));
        }

        private void UpdateMapViewButton()
        {
            // Standard maps to the terrain icon and Satellite to the satellite icon; any other
            // value, such as Hybrid, gets the traffic icon.
            int imageId = settings.MapDisplayMode == MapType.Standard ? R.drawable.ic_maps_terrain_on : (settings.MapDisplayMode == MapType.Satellite ? R.drawable.ic_maps_satellite_on : R.drawable.ic_maps_traffic_on);
            layoutView.FindViewById<TextView>(R.id.btn_map_view).SetCompoundDrawablesWithIntrinsicBounds(0, imageId, 0, 0);
        }

        #endregion

        #region Parcels

        protected void AttachParcelsEvents()
        {
            var parcelsButton = layoutView.FindViewById<TextView>(R.id.btn_parcels);
            // The initial icon reflects the stored setting, so it is right before the first click.
            parcelsButton.SetCompoundDrawablesWithIntrinsicBounds(0, settings.SearchResultsShowParcelBoundaries ? R.drawable.ic_parcels_on : R.drawable.ic_parcels_off, 0, 0);
            parcelsButton.Click += (sender, e) =>
            {
                analytics.Event(new AnalyticsEvent {
                    Action = "Map Actions Parcels Enabled",
                    Attributes = new Dictionary<string, string>() {
                        { "Type", bundle.Plugin is PropertyMapPlugin ? "Property" : "School" }
                    }
                });

                HideMenu(false);
                SaveParcelsSetting(parcelsButton);
            };
        }

        /// <summary>
        /// The setting is flipped in memory at once, before anything is saved. The background task
        /// saves it locally and then on the server. Only after both finish does the UI block run:
        /// it notifies the user, swaps the icon, zooms in if needed and refreshes the boundaries.
        /// If a save throws, the UI block is skipped and the flipped value stays in memory.
        /// </summary>
        private void SaveParcelsSetting(TextView parcelsButton)
        {
            var activity = ApplicationContext.Activity;
            settings.SearchResultsShowParcelBoundaries = !settings.SearchResultsShowParcelBoundaries;

            activity.WaitForTask(Task.Run(async () =>
            {
                settings.SaveClientSettings();
                // The value is sent as a quoted string built from the bool, e.g. true becomes
                // "True" wrapped in double quotes.
                await DataSdk.Users.SaveSettingAsync("SearchResultsShowParcelBoundaries", $"\"{settings.SearchResultsShowParcelBoundaries}\"", AuthContext.PropertyMode);

                activity.RunOnUi(() =>
                {
                    activity.NotificationDialogBuilder().Notify(R.drawable.ic_check_circle, settings.SearchResultsShowParcelBoundaries ? R.drawable.ic_notify_parcels_on : R.drawable.ic_notify_parcels_off, "Parcel Boundaries\nare now {0}".WithFormat(settings.SearchResultsShowParcelBoundaries ? "ON" : "OFF"));

                    parcelsButton.SetCompoundDrawablesWithIntrinsicBounds(0, settings.SearchResultsShowParcelBoundaries ? R.drawable.ic_parcels_on : R.drawable.ic_parcels_off, 0, 0);

                    // Turning boundaries on at zoom 15 moves the map to 17. Turning them off, or
                    // turning them on at 17 or above, leaves the zoom alone.
                    if (settings.SearchResultsShowParcelBoundaries && bundle.Map.CameraPosition.Zoom < 17f)
                    {
                        bundle.MovementManager.ToZoom(17d);
                    }

                    adapter.Bundle.ChangeStateManager.UpdateParcelBoundaries();
                });
            }).LogExceptions(), "Saving settings...", "Error saving settings");
        }

        #endregion

        #region Distance

        protected void AttachDistanceEvents()
        {
            layoutView.FindViewById<TextView>(R.id.btn_distance).Click += (sender, e) =>
            {
                HideMenu(false, false);
                ShowDistanceOptions();
            };
        }

        /// <summary>
        /// Empty here; a subclass overrides it to supply the search type and criteria id.
        /// </summary>
        protected virtual void ShowDistanceOptions()
        {
        }

        /// <summary>
        /// On phones the InstanceId comes from the current fragment; on tablets it comes from the
        /// map plugin. When isPropertySearch is true, bundle.Plugin must be a PropertyMapPlugin.
        /// PropertySearchCriteria is null when there is no SearchResponse yet or when the search is
        /// not a property search.
        /// </summary>
        protected void ShowDistanceOptions(bool isPropertySearch, long searchCriteriaId)
        {
            var navigationContext = NavigationContext.Default();

            var fragmentBundle = new MapActionsDistanceFragmentBundle
            {
                IsPropertySearch = isPropertySearch,
                InstanceId = !ScreenHelper.IsTablet ? NavigationHelper.CurrentFragment.InstanceId : adapter.Bundle.Plugin.InstanceId,
                SearchCriteriaId = searchCriteriaId,
                PropertySearchCriteria = isPropertySearch ? (adapter.Bundle.Plugin as PropertyMapPlugin).Data.SearchResponse?.Criteria : null,
                Location = adapter.Center,
                Zoom = bundle.Map.CameraPosition.Zoom
            };

            // The bundle is stored in the navigation data under this key before the redirect.
            navigationContext.Data.PutObject("zendenix:fragment_data", fragmentBundle);
            NavigationHelper.Redirect<MapActionsDistanceFragment>(navigationContext);
        }

        #endregion

        #region Travel Time

        protected void AttachTravelTimeEvents()
        {
            layoutView.FindViewById<TextView>(R.id.btn_travel_time).Click += (sender, e) =>
            {
                HideMenu(false, false);
                ShowTravelTimeOptions();
            };
        }

        protected virtual void ShowTravelTimeOptions()
        {
        }

        /// <summary>
        /// Builds the same data as ShowDistanceOptions(bool, long) but redirects to the travel-time
        /// fragment.
        /// </summary>
        protected void ShowTravelTimeOptions(bool isPropertySearch, long searchCriteriaId)
        {
            var navigationContext = NavigationContext.Default();

            var fragmentBundle = new MapActionsTravelTimeFragmentBundle
            {
                IsPropertySearch = isPropertySearch,
                InstanceId = !ScreenHelper.IsTablet ? NavigationHelper.CurrentFragment.InstanceId : adapter.Bundle.Plugin.InstanceId,
                SearchCriteriaId = searchCriteriaId,
                PropertySearchCriteria = isPropertySearch ? (adapter.Bundle.Plugin as PropertyMapPlugin).Data.SearchResponse?.Criteria : null,
                Location = adapter.Center,
                Zoom = bundle.Map.CameraPosition.Zoom
            };

            navigationContext.Data.PutObject("zendenix:fragment_data", fragmentBundle);
            NavigationHelper.Redirect<MapActionsTravelTimeFragment>(navigationContext);
        }

        #endregion

        /// <summary>
        /// Slides the menu in, then swaps to the menu's compass. On tablets it also publishes a
        /// MapMovedMessage for this plugin instance.
        /// </summary>
        public virtual void ShowMenu()
        {
            AnimateMenu(true);
            UpdateNearbyCompassVisibility(false);

            if (ScreenHelper.IsTablet)
            {
                messageHub.PublishAsync(new MapMovedMessage(this, bundle.Plugin.InstanceId, false));
            }
        }

        /// <summary>
        /// With animate false, the menu and the input-lock overlay disappear at once instead of
        /// sliding and fading. The default compass is brought back on every path.
        /// </summary>
        public virtual void HideMenu(bool hideOpenButton, bool animate = true)
        {
            if (animate)
            {
                AnimateMenu(false);
            }
            else
            {
                // The chained assignment sets both the menu and the overlay to Gone.
                layoutView.FindViewById<ViewGroup>(R.id.map_actions).Visibility = layoutView.FindViewById<ViewGroup>(R.id.input_lock_overlay).Visibility = ViewStates.Gone;
            }

            if (hideOpenButton)
            {
                HideOpenButton();
            }

            UpdateNearbyCompassVisibility(true);
        }

        /// <summary>
        /// Showing sets the container's right and bottom margins to minus margin_normal and
        /// animates from that value to 0. Hiding sets them to 0 and animates to minus
        /// margin_normal. Example with a 16px margin: showing runs -16 to 0. The menu is made
        /// visible before a show and set to Gone only when a hide animation ends.
        /// </summary>
        private void AnimateMenu(bool show)
        {
            const int ANIMATION_SPEED_IN_MS = 500;
            var menu = layoutView.FindViewById<ViewGroup>(R.id.map_actions);
            var input = layoutView.FindViewById<ViewGroup>(R.id.btn_map_actions_container);
            var overlay = layoutView.FindViewById<ViewGroup>(R.id.input_lock_overlay);
            var defaultMargin = Convert.ToInt32(ApplicationContext.Activity.Resources.GetDimension(R.dimen.margin_normal));

            var rlp = (RelativeLayout.LayoutParams) input.LayoutParameters;
            if (show)
            {
                rlp.SetMargins(0, 0, -1 * defaultMargin, -1 * defaultMargin);
            }
            else
            {
                rlp.SetMargins(0, 0, 0, 0);
            }
            input.LayoutParameters = rlp;

            if (show)
            {
                menu.Visibility = ViewStates.Visible;
            }
            MarginAnimation animation = new MarginAnimation(input, false, true, false, true, show ? defaultMargin * -1 : 0, show ? 0 : defaultMargin * -1)
            {
                Duration = ANIMATION_SPEED_IN_MS
            };
            animation.AnimationEnd += delegate
            {
                if (!show)
                {
                    menu.Visibility = ViewStates.Gone;
                }
            };
            input.StartAnimation(animation);

            // The overlay fades 0 to 0.5 on show and blocks taps. On hide it fades 0.5 to 0 but
            // stays Visible and stops taking clicks.
            overlay.Alpha = show ? 0f : 0.5f;
            overlay.Visibility = ViewStates.Visible;
            overlay.Clickable = show;
            overlay.Animate().Alpha(show ? 0.5f : 0f).SetDuration(ANIMATION_SPEED_IN_MS);
        }

        /// <summary>
        /// isDefault true shows bundle.CompassManager and hides the menu compass; false does the
        /// reverse. If the compass being hidden is in User orientation mode, ToggleMode is called
        /// on both, so the hidden one leaves that mode and the shown one switches too.
        /// </summary>
        private void UpdateNearbyCompassVisibility(bool isDefault)
        {
            var defaultCompass = isDefault ? bundle.CompassManager : compassManager;
            var nearbyCompass = isDefault ? compassManager : bundle.CompassManager;

            nearbyCompass.UpdateButtonVisibility(false);
            defaultCompass.UpdateButtonVisibility(true);

            if (nearbyCompass.OrientationMode == MapOrientationMode.User)
            {
                nearbyCompass.ToggleMode();
                defaultCompass.ToggleMode();
            }
        }

        /// <summary>
        /// Shows more than the header and footer: it also restores the open button and the default
        /// compass, which HideOverlays does not undo.
        /// </summary>
        protected void ShowOverlays()
        {
            bundle.Plugin.EventManager.Header.ShowOverlay(layoutView, false);
            bundle.Plugin.EventManager.Footer.ShowOverlay(layoutView, false);
            ShowOpenButton();
            UpdateNearbyCompassVisibility(true);
        }

        /// <summary>
        /// Leaves the open button as it is; callers pass hideOpenButton to HideMenu to remove it.
        /// </summary>
        protected void HideOverlays()
        {
            bundle.Plugin.EventManager.Header.HideOverlay(layoutView, false);
            bundle.Plugin.EventManager.Footer.HideOverlay(layoutView, false);
        }

        public void ShowOpenButton()
        {
            layoutView.FindViewById<CachedImageView>(R.id.btn_map_actions).Visibility = ViewStates.Visible;
        }

        public void HideOpenButton()
        {
            layoutView.FindViewById<CachedImageView>(R.id.btn_map_actions).Visibility = ViewStates.Gone;
        }

        /// <summary>
        /// Read again on each access, so the theme follows the current PropertyMode.
        /// </summary>
        protected ApplicationTheme Theme => ApplicationTheme.Get(AuthContext.PropertyMode);
    }
}
