/*
 * Drives the map header overlay. Camera moves refresh the compass buttons, the load-more button
 * fetches the next result page in the background, and both compass buttons toggle the compass
 * mode. AttachEvents must run first, since it sets the layout, adapter and bundle that every
 * handler reads. Button handlers are skipped when the layout view is null. Showing and hiding act
 * on the search bar layout and also toggle the district organisation logo when the profile and
 * broker opt-out helper allow it. Showing does nothing when CanShowOverlay refuses.
 */
using System;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.Widget;
using ZENDENIX.Mobile.Droid.Adapters;
using ZENDENIX.Mobile.Shared;

namespace ZENDENIX.Mobile.Droid.Adapters
{
    public class MapHeaderEventManagerBase : MapOverlayEventManagerBase
    {
        protected Android.Views.View layoutView;
        protected MapAdapter adapter;

        public MapHeaderEventManagerBase()
        {
            // Logging is turned off for header overlays.
            this.enableLogging = false;
        }

        public void AttachEvents(Android.Views.View layoutView, MapAdapter adapter)
        {
            this.layoutView = layoutView;
            this.adapter = adapter;
            this.bundle = adapter.Bundle;
            this.AttachMapMovementEvent();
            this.AttachLoadMoreEvent();
            this.AttachCompassEvent();
        }

        private void AttachMapMovementEvent()
        {
            this.bundle.Map.CameraChange += (sender, e) =>
            {
                // Passes the current mode and the in-bounds flag so the buttons match the camera
                // after each move.
                this.bundle.CompassManager.UpdateButtons(this.bundle.CompassManager.OrientationMode, this.bundle.CompassManager.IsUserWithinMapBounds);
            };
        }

        private void AttachLoadMoreEvent()
        {
            if (this.layoutView == null)
            {
                return;
            }

            var loadMoreButton = this.layoutView.FindViewById<Button>(Resource.Id.map_overlay_load_more);
            loadMoreButton.Click += (sender, e) =>
            {
                // Disabled at once so repeated taps cannot start overlapping page loads.
                loadMoreButton.Enabled = false;

                var cts = new System.Threading.CancellationTokenSource();
                System.Threading.Tasks.Task.Run(async () =>
                {
                    try
                    {
                        // Runs off the UI thread; button state changes are posted back through
                        // RunOnUi.
                        await this.bundle.Plugin.LoadNextPage(cts.Token);
                        ApplicationContext.Activity.RunOnUi(() =>
                        {
                            // The bundle may be cleared while the load runs, and in that case the
                            // button is left as it is.
                            if (this.bundle == null) return;
                            // Stays disabled once the plugin reports that all results are loaded.
                            loadMoreButton.Enabled = !this.bundle.Plugin.IsFullyLoaded;
                        });
                    }
                    catch (Exception ex)
                    {
                        // On failure the error is processed and a toast is shown, and the button
                        // is re-enabled unless all results are already loaded.
                        ex.ProcessError();
                        TaskActionsDroid.ToastError("Error retrieving additional results");
                        ApplicationContext.Activity.RunOnUi(() =>
                        {
                            loadMoreButton.Enabled = !this.adapter.Bundle.Plugin.IsFullyLoaded;
                        });
                    }
                }, cts.Token).LogExceptions();
            };
        }

        private void AttachCompassEvent()
        {
            if (this.layoutView == null)
            {
                return;
            }

            var toggleCompassButton = this.layoutView.FindViewById<ImageButton>(Resource.Id.map_overlay_compass);
            toggleCompassButton.Click += (sender, e) =>
            {
                this.bundle.CompassManager.ToggleMode();
            };

            // The my-location button performs the same mode toggle as the compass button.
            var returnToLocationButton = this.layoutView.FindViewById<ImageButton>(Resource.Id.map_overlay_my_location);
            returnToLocationButton.Click += (sender, e) =>
            {
                this.bundle.CompassManager.ToggleMode();
            };
        }

        public override void ShowOverlay(Android.Views.View layoutView, bool animate)
        {
            if (!CanShowOverlay())
                return;

            var rootOverlay = layoutView.FindViewById<Android.Views.View>(Resource.Id.map_overlay_search_bar_layout);
            // Falls back to the whole layout when the search bar layout is not found.
            base.ShowOverlay(rootOverlay ?? layoutView, animate);

            var orgLogo = layoutView.FindViewById<Android.Views.ViewGroup>(Resource.Id.districtOrgLogoHeaderContainer);
            // The logo is shown only when the profile has opt-in votes, the helper reports the
            // overlay visible and the container exists.
            if(AuthContext.Profile.HasMlsOfficeBrokerOptInVotes && BrokerOptOutHelper.IsOverlayVisible && orgLogo != null)
                orgLogo.Visibility = Android.Views.ViewStates.Visible;
        }

        public override void HideOverlay(Android.Views.View layoutView, bool animate)
        {
            // Hiding has no CanShowOverlay check and no fallback to the layout view.
            var rootOverlay = layoutView.FindViewById<RelativeLayout>(Resource.Id.map_overlay_search_bar_layout);
            base.HideOverlay(rootOverlay, animate);
            var orgLogo = layoutView.FindViewById<Android.Views.ViewGroup>(Resource.Id.districtOrgLogoHeaderContainer);
            if(AuthContext.Profile.HasMlsOfficeBrokerOptInVotes && BrokerOptOutHelper.IsOverlayVisible && orgLogo != null)
                orgLogo.Visibility = Android.Views.ViewStates.Gone;

        }
    }
}
