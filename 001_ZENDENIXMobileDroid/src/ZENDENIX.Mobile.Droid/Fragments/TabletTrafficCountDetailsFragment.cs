/*
 * Tablet panel showing details for one traffic-count point. Display(point) stores the point and
 * calls Refresh, and BuildDataTasks then fetches that point's details for the Display override to
 * show. HideDetails resets the panel to its placeholder image. The header button raises
 * TrafficCountSelected with flags that tell the listener either to deselect the point or to turn
 * traffic counts off.
 */
using System;
using System.Threading.Tasks;
using ZENDENIX.Mobile.Shared.Sdk;
using ZENDENIX.Mobile.Shared;
using Android.OS;
using Android.Gms.Maps.Model;
using Android.Gms.Maps;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using ZENDENIX.Mobile.Droid.Adapters;
using Android.Runtime;

namespace ZENDENIX.Mobile.Droid.Fragments
{
    public class TabletTrafficCountDetailsFragment : DataFragmentBase<TabletTrafficCountDetailsFragmentBundle>
    {
        private TrafficCountDetailsManager trafficCountDetailsManager;

        public event EventHandler<TrafficCountSelectedEventArgs> TrafficCountSelected;

        public override void OnCreate(Bundle savedInstanceState)
        {
            // An empty bundle is created when none was supplied, before the base OnCreate runs.
            if (this.data == null)
            {
                this.data = new TabletTrafficCountDetailsFragmentBundle();
            }

            base.OnCreate(savedInstanceState);

            this.SetHasOptionsMenu(false);

            this.layoutResourceId = Resource.Layout.fragment_traffic_count_details;
        }

        protected override void Initialize(Bundle savedInstanceState)
        {
            this.UpdateTheme();

            this.trafficCountDetailsManager = new TrafficCountDetailsManager(this.layoutView, displayDetailsAndLegendViewsOnMap: false);

            this.SetupEvents();
        }

        private void SetupEvents()
        {
            this.layoutView.FindViewById<ImageButton>(Resource.Id.TrafficCountDetailsButton).Click +=
                (sender, e) =>
                {
                    // With a point shown, the button hides details and asks the listener to
                    // deselect and show empty details. With no point, it asks the listener to
                    // disable traffic counts. No item is passed in either case.
                    var showTrafficCounts = this.data.Point != null;

                    if (showTrafficCounts)
                    {
                        this.HideDetails();
                    }

                    var args = new TrafficCountSelectedEventArgs(null, ItemSelectedEventArgs<TrafficPointViewModel>.ItemSelectedSourceContext.Row)
                    {
                        DeselectTrafficCount = showTrafficCounts,
                        ShowEmptyTrafficCountDetails = showTrafficCounts,
                        DisableTrafficCounts = !showTrafficCounts
                    };

                    this.OnTrafficCountSelected(this, args);
                };
        }

        /// <summary>
        /// Returns an empty list when no point is set, so nothing is fetched. The detail request
        /// starts as soon as this method runs, and the factory hands back that same task; Success
        /// reads its Result once it has completed.
        /// </summary>
        protected override System.Collections.Generic.List<DataTask> BuildDataTasks()
        {
            Task<TrafficPointDetailsViewModel> task;

            var tasks = new System.Collections.Generic.List<DataTask>();

            if (this.data.Point != null)
            {
                task = DataSdk.Maps.GetTrafficPointDetailAsync(this.data.Point.TrafficPointId, this.cts.Token);

                tasks.Add(new DataTask
                {
                    TaskFactory = () => task,
                    Success = () => { this.data.Details = task.Result; }
                });
            }

            return tasks;
        }

        public void Display(TrafficPointViewModel trafficPoint)
        {
            this.data.Point = trafficPoint;

            this.Refresh();
        }

        protected override void Display()
        {
            // When details are still null, nothing changes and the previous views stay as they
            // were.
            if (this.data.Details != null)
            {
                this.trafficCountDetailsManager.Display(this.layoutView, this.data.Details);

                this.layoutView.Visibility = ViewStates.Visible;
                this.layoutView.FindViewById<CachedImageView>(Resource.Id.ImageView).Visibility = ViewStates.Gone;
                this.layoutView.FindViewById<ViewGroup>(Resource.Id.TrafficCountDetailsLayout).Visibility = ViewStates.Visible;
            }
        }

        /// <summary>
        /// Returns true only when at least one handler is subscribed and it set Handled on the
        /// args.
        /// </summary>
        protected bool OnTrafficCountSelected(object sender, TrafficCountSelectedEventArgs args)
        {
            var handler = this.TrafficCountSelected;

            if (handler != null)
            {
                handler(sender, args);

                if (args.Handled)
                {
                    return true;
                }
            }

            return false;
        }

        protected override void UpdateTheme()
        {
            base.UpdateTheme();

            this.layoutView.FindViewById<ViewGroup>(Resource.Id.Header).SetBackgroundColor(this.Theme.ActionBarBackgroundColorId);
        }

        /// <summary>
        /// Clears both point and details, so RefreshRequired becomes true again, and shows the
        /// placeholder image instead of the details.
        /// </summary>
        public void HideDetails()
        {
            this.data.Point = null;
            this.data.Details = null;
            this.layoutView.Visibility = ViewStates.Visible;
            this.layoutView.FindViewById<CachedImageView>(Resource.Id.ImageView).Visibility = ViewStates.Visible;
            this.layoutView.FindViewById<ViewGroup>(Resource.Id.TrafficCountDetailsLayout).Visibility = ViewStates.Gone;
        }

        protected override void SetFragmentTag()
        {
        }

        protected override bool RefreshRequired
        {
            // Refresh is needed whenever the bundle, the point or its fetched details is missing;
            // after Display(point) and a successful fetch, it turns false.
            get { return this.data == null || this.data.Point == null || this.data.Details == null; }
        }
    }

    public class TabletTrafficCountDetailsFragmentBundle : FragmentBundle
    {
        public TrafficPointViewModel Point { get; set; }

        public TrafficPointDetailsViewModel Details { get; set; }
    }
}
