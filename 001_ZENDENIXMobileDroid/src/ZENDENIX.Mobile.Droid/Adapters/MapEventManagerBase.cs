/*
 * Coordinates selecting and deselecting traffic-count points on a map, and lets subscribers take
 * over before the default details display runs. AttachEvents must be called first, because it
 * stores the plugin that every other method uses. It also hooks a map click that clears the
 * highlight and calls the overridable deselect routine. Selecting highlights the point and raises
 * TrafficCountSelected; the plugin's details manager is used only when no handler sets Handled.
 * The header and footer overlay managers come from the second constructor and are shown or hidden
 * together.
 */
using System;
using Android.Gms.Common;
using Android.Gms.Common.Apis;
using Android.Gms.Location;
using Android.Runtime;
using Java.Interop;
using ZENDENIX.Mobile.Droid.Activities;
using Task = System.Threading.Tasks.Task;
using ZENDENIX.Mobile.Shared;
using ZENDENIX.Mobile.Shared.Sdk;
using Android.Nfc;

namespace ZENDENIX.Mobile.Droid.Adapters
{
    public class MapEventManagerBase
    {
        /// <summary>
        /// Raised for both selection and deselection; a handler that sets Handled stops the default
        /// details update.
        /// </summary>
        public event EventHandler<TrafficCountSelectedEventArgs> TrafficCountSelected;
        /// <summary>
        /// Set by AttachEvents and null until then, so every method that uses it must run after
        /// attachment.
        /// </summary>
        protected IMapPlugin plugin;

        /// <summary>
        /// Header and Footer stay null unless a subclass sets them, and UpdateOverlayVisibility
        /// uses both.
        /// </summary>
        public MapEventManagerBase()
        {
        }

        public MapEventManagerBase(MapHeaderEventManagerBase header, MapFooterEventManagerBase footer)
        {
            this.Header = header;
            this.Footer = footer;
        }

        public virtual void AttachEvents(Android.Views.View layoutView, IMapPlugin plugin)
        {
            this.plugin = plugin;
            this.AttachBlurEvents(layoutView);
        }

        public virtual void SelectTrafficCount(Android.Views.View layoutView, TrafficPointViewModel trafficPoint)
        {
            this.plugin.SetHighlight(new SearchResultView(trafficPoint));
            this.plugin.MarkerManager.PlotHighlight();
            var args = new TrafficCountSelectedEventArgs(trafficPoint);
            // A null point still highlights and raises the event, with a flag so listeners can
            // show empty details.
            args.ShowEmptyTrafficCountDetails = trafficPoint == null;
            if (this.OnTrafficCountSelected(args)) return;
            this.plugin.AdapterBundle.TrafficCountDetailsManager.GetAndDisplay(layoutView, trafficPoint);
        }

        /// <summary>
        /// Returns true only when a subscriber exists and marks the args handled; with no
        /// subscribers it returns false so the caller runs its default path.
        /// </summary>
        protected bool OnTrafficCountSelected(TrafficCountSelectedEventArgs args)
        {
            // Copied to a local so that an unsubscribe between the null check and the call cannot
            // leave a null delegate.
            var handler = this.TrafficCountSelected;
            if (handler != null)
            {
                handler(this, args);
                return args.Handled;
            }

            return false;
        }

        /// <summary>
        /// Hook called on map click; here it reports not handled, and subclasses override it.
        /// </summary>
        public virtual bool DeselectTrafficCountOrDetailsView(Android.Views.View layoutView, bool disableEventBubble)
        {            
            return false;
        }

        /// <summary>
        /// Returns true only when a subscriber handled the deselect event; otherwise it hides the
        /// details view and returns false. disableEventBubble skips the event entirely.
        /// </summary>
        public virtual bool DeselectTrafficCount(Android.Views.View layoutView, bool disableEventBubble = false, bool showEmptyTrafficCountDetails = false)
        {
            this.plugin.RemoveHighlight();
            if (disableEventBubble == false)
            {
                var args = new TrafficCountSelectedEventArgs(null);
                args.DeselectTrafficCount = true;
                args.ShowEmptyTrafficCountDetails = showEmptyTrafficCountDetails;
                if (this.OnTrafficCountSelected(args)) return true;
            }
            this.plugin.AdapterBundle.TrafficCountDetailsManager.UpdateDetailsVisibility(layoutView, false);
            return false;
        }

        protected virtual void AttachBlurEvents(Android.Views.View layoutView)
        {
            this.plugin.AdapterBundle.Map.MapClick += (sender, e) =>
            {
                if (this.plugin.GetHighlight() != null)
                    this.plugin.RemoveHighlight();
                this.DeselectTrafficCountOrDetailsView(layoutView, false);
            };
        }

        public void UpdateOverlayVisibility(Android.Views.View layoutView, bool visible)
        {
            if (visible)
            {
                // Both overlays switch without animation.
                this.Header.ShowOverlay(layoutView, false);
                this.Footer.ShowOverlay(layoutView, false);
            }
            else
            {
                this.Header.HideOverlay(layoutView, false);
                this.Footer.HideOverlay(layoutView, false);
            }
        }

        public virtual void Dispose(Android.Views.View layoutView)
        {
        }

        public MapHeaderEventManagerBase Header { get; protected set; }

        public MapFooterEventManagerBase Footer { get; protected set; }
    }
}
