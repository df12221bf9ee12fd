/*
 * Lays out the tablet search results as side-by-side columns inside a horizontal scroller. These
 * are an optional ambient column (full width or a 10 dp sliver), a map column, and list and
 * details columns that either have their own columns or share the map's column. Each public action
 * reads the current visibility and builds an args object that fixes sliver mode, scroll direction
 * and animation. It then shows or hides columns and passes through ResizeMapAndScroll, which
 * orders the map resize against the scroll. The map width is whatever screen width the other
 * visible columns leave, and a single animator field tracks the running scroll animation.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Android.Animation;
using Android.Views;
using Android.Widget;
using ZENDENIX.Mobile.Droid.Activities;
using ZENDENIX.Mobile.Shared;
using Object = Java.Lang.Object;

namespace ZENDENIX.Mobile.Droid.Fragments
{
    public class TabletResultsCompositeFragmentNavigator : CompositeFragmentNavigator
    {
        /// <summary>
        /// Duration in milliseconds, shared by the map resize animation and the leftward scroll
        /// animator.
        /// </summary>
        private const int animationTime = 200;
        /// <summary>
        /// Running leftward scroll animator, or null when none is running; Scroll cancels it before
        /// queuing new scroll work, and the animator's end handler clears it.
        /// </summary>
        private ObjectAnimator animator;
        /// <summary>
        /// When false, the ambient column and its sliver count as zero width, both in the map width
        /// and in the right-scroll target.
        /// </summary>
        private readonly bool showAmbientColumn;
        private readonly int visibleAmbientColumnWidth;
        private readonly int visibleListColumnWidth;
        private readonly int visibleDetailsColumnWidth;
        /// <summary>
        /// Raised by ResizeMap after the map width is set or its resize animation has started,
        /// unless the args disable it, as DisplayDetails and HideDetails do.
        /// </summary>
        public event EventHandler MapResized;
        /// <summary>
        /// Raised by DisplayMapOrList with true when the list is the target view and false when the
        /// map is.
        /// </summary>
        public event EventHandler<bool> MapAndListShownTogether;

        public TabletResultsCompositeFragmentNavigator(SwipeableHorizontalScrollView scroller, Guid compositeInstanceId, bool showAmbientColumn, bool isSchoolResults = false) : base(scroller)
        {
            CompositeInstanceId = compositeInstanceId;
            this.showAmbientColumn = showAmbientColumn;

            var activity = ApplicationContext.Activity;

            // Column widths are read once from dimension resources and converted to whole pixels;
            // school results take the list width from the same resource as the details column.
            this.visibleAmbientColumnWidth = Convert.ToInt32(activity.Resources.GetDimension(Resource.Dimension.column_width_hide_less_properties_visible));
            this.visibleListColumnWidth = isSchoolResults ? Convert.ToInt32(activity.Resources.GetDimension(Resource.Dimension.column_width_hide_more_properties_visible)) : Convert.ToInt32(activity.Resources.GetDimension(Resource.Dimension.column_width_show_more_properties_visible));
            this.visibleDetailsColumnWidth = Convert.ToInt32(activity.Resources.GetDimension(Resource.Dimension.column_width_hide_more_properties_visible));
        }

        public void Init(CompositeFragmentType searchResultsView, AmbientColumnDisplayMode ambientColumnDisplay)
        {
            this.AmbientColumnDisplay = ambientColumnDisplay;

            // Uses the current details state, so a layout set up while details are open keeps
            // them; Instant places the scroller without animation, and the map is always resized.
            var args = this.GetArgs(ambientColumnDisplay, searchResultsView, this.ShowingDetails);
            args.ScrollAnimation = ScrollAnimation.Instant;

            this.DisplayMapOrList(args, true);
        }

        /// <summary>
        /// With persistUpdate false, the given mode drives only this one resize and scroll;
        /// AmbientColumnDisplay keeps its old value, which later calls such as ToggleMapOrList and
        /// HideDetails read again.
        /// </summary>
        public void UpdateAmbientColumnDisplay(AmbientColumnDisplayMode ambientColumnDisplay, bool persistUpdate = true, Action afterScroll = null)
        {
            if (persistUpdate)
            {
                this.AmbientColumnDisplay = ambientColumnDisplay;
            }

            var args = this.GetArgs(ambientColumnDisplay, this.SearchResultsView, this.ShowingDetails);
            args.ScrollAnimation = ScrollAnimation.Scroll;

            // The map is always resized because ResizeMap subtracts a different ambient width
            // depending on the mode.
            this.ResizeMapAndScroll(true, args, afterScroll);
        }

        public void ToggleMapOrList()
        {
            // Flips between map and list based on which one is visible now.
            var searchResultsView = this.SearchResultsView == CompositeFragmentType.Map ? CompositeFragmentType.List : CompositeFragmentType.Map;

            var args = this.GetArgs(this.AmbientColumnDisplay, searchResultsView, this.ShowingDetails);

            // All three share the map's column: showing the list scrolls, while going back to the
            // map uses the resize path, which does not move the scroller.
            if (this.MapAndListAndDetailsInSameColumn)
            {
                args.ScrollAnimation = searchResultsView == CompositeFragmentType.List ? ScrollAnimation.Scroll : ScrollAnimation.Resize;
            }
            else if (!this.MapAndListInSameColumn && searchResultsView == CompositeFragmentType.Map && this.ShowingDetails)
            {
                // Separate map and list columns with details open: switching to the map jumps
                // without animation.
                args.ScrollAnimation = ScrollAnimation.Instant;
            }
            else
            {
                // Resize is chosen when the list column is hidden and the list is requested, or
                // when it is visible and the map is requested; otherwise the switch is Instant,
                // unless the stored mode is Sliver, which always scrolls.
                var mapOnlyWithListVisibleInBackground = !this.MapAndListInSameColumn && !IsColumnVisible(CompositeFragmentType.List) && args.SearchResultsView == CompositeFragmentType.List;
                var mapAndListSplitWithListSomeDistanceAway = !this.MapAndListInSameColumn && IsColumnVisible(CompositeFragmentType.List) && args.SearchResultsView == CompositeFragmentType.Map;

                // Checks the stored mode, not args.AmbientColumnDisplay, which the args
                // constructor may already have forced to Sliver.
                args.ScrollAnimation = AmbientColumnDisplay == AmbientColumnDisplayMode.Sliver
                    ? ScrollAnimation.Scroll
                    : mapOnlyWithListVisibleInBackground || mapAndListSplitWithListSomeDistanceAway ? ScrollAnimation.Resize : ScrollAnimation.Instant;
            }

            this.DisplayMapOrList(args);
        }

        private void DisplayMapOrList(TabletResultsCompositeFragmentNavigatorArgs args, bool forceMapResize = false, Action afterScroll = null)
        {
            // The map needs a new width when forced, when the list has its own column (its
            // visibility changes below), or when the ambient column is shown and all three share
            // one column, because the args may then switch between sliver and full ambient width.
            var requireMapResize = forceMapResize || !this.MapAndListInSameColumn || (this.showAmbientColumn && this.MapAndListAndDetailsInSameColumn);

            if (!this.MapAndListInSameColumn)
            {
                // With a separate list column, that column is visible exactly when the list is the
                // target; ResizeMap later subtracts its width only while it is visible.
                this.UpdateColumnDisplay(CompositeFragmentType.List, args.SearchResultsView == CompositeFragmentType.List);
            }

            this.OnMapAndListShownTogether(args.SearchResultsView == CompositeFragmentType.List);

            // When all three share one column and details are open, the details content is updated
            // to shown after the results view, keeping the open details in the shared column.
            if (!this.MapAndListAndDetailsInSameColumn || !this.ShowingDetails)
            {
                this.UpdateColumnContentDisplay(args.SearchResultsView);
            }
            else
            {
                this.UpdateColumnContentDisplay(args.SearchResultsView);
                this.UpdateColumnContentDisplay(this.ShowingDetailsType, true);
            }

            // Runs last, so ResizeMap sees the column visibility set above.
            this.ResizeMapAndScroll(requireMapResize, args, afterScroll);
        }

        /// <summary>
        /// Details always use the sliver, so the args get ShowSliver true and scroll Right. Already
        /// open details switch instantly; otherwise the ambient column scrolls away, or, without
        /// one, the map just shrinks. MapResized is not raised.
        /// </summary>
        public void DisplayDetails(CompositeFragmentType detailsType = CompositeFragmentType.Details)
        {
            var args = this.GetArgs(AmbientColumnDisplayMode.Sliver, this.SearchResultsView, true);
            args.ScrollAnimation = this.ShowingDetails ? ScrollAnimation.Instant : (this.showAmbientColumn ? ScrollAnimation.Scroll : ScrollAnimation.Resize);
            args.DisableOnMapResized = true;

            // A separate details column is made visible before the resize and scroll; when details
            // share the map's column, only their content is shown.
            if (!this.MapAndListAndDetailsInSameColumn)
            {
                this.UpdateColumnDisplay(detailsType, true);
            }

            this.UpdateColumnContentDisplay(detailsType, true);

            this.ResizeMapAndScroll(true, args);
        }

        public void HideDetails(CompositeFragmentType detailsType = CompositeFragmentType.Details, Action callback = null)
        {
            // Rebuilds args from the stored ambient mode with details closed, so the layout
            // returns to the mode kept in AmbientColumnDisplay.
            var args = this.GetArgs(this.AmbientColumnDisplay, this.SearchResultsView, false);
            args.ScrollAnimation = this.showAmbientColumn && !this.MapAndListAndDetailsInSameColumn ? ScrollAnimation.Scroll : ScrollAnimation.Resize;
            args.DisableOnMapResized = true;

            // The map is resized only when no sliver remains; with all three in one column and the
            // list showing, the sliver stays and the width is left alone. The details column and
            // content are hidden, and the callback is run, only once the scroll or resize path
            // finishes.
            this.ResizeMapAndScroll(!args.ShowSliver, args, () =>
            {
                if (!this.MapAndListAndDetailsInSameColumn)
                {
                    this.UpdateColumnDisplay(detailsType, false);
                }

                this.UpdateColumnContentDisplay(detailsType, false);

                callback?.Invoke();
            });
        }

        /// <summary>
        /// Normally the map is resized first and then scrolled. A leftward animated scroll with
        /// separate columns reverses this: the scroll runs with the old map width, and the resize
        /// happens in its completion callback, before afterScroll.
        /// </summary>
        private void ResizeMapAndScroll(bool requiresMapResize, TabletResultsCompositeFragmentNavigatorArgs args, Action afterScroll = null)
        {
            if ((args.ScrollDirection == ScrollDirection.Left && args.ScrollAnimation == ScrollAnimation.Scroll && !this.MapAndListAndDetailsInSameColumn) == false)
            {
                if (requiresMapResize)
                {
                    this.ResizeMap(args);
                }

                this.Scroll(args.ScrollDirection, args.ScrollAnimation, afterScroll);
            }
            else
            {
                this.Scroll(args.ScrollDirection, args.ScrollAnimation, () =>
                {
                    if (requiresMapResize)
                    {
                        this.ResizeMap(args);
                    }
                    
                    afterScroll?.Invoke();
                });
            }
        }

        /// <summary>
        /// Gives the map column whatever screen width remains. Example: screen 2000 px, full
        /// ambient column 400, separate visible list column 600, no details gives 2000 - 400 - 600
        /// = 1000. In Sliver mode the ambient part is 10 dp instead, and the list and details
        /// widths are not subtracted when all three share the map's column.
        /// </summary>
        private void ResizeMap(TabletResultsCompositeFragmentNavigatorArgs args)
        {
            var activity = ApplicationContext.Activity;
            var screenWidth = ScreenHelper.GetDimensions().X;

            var ambientColumnWidth = this.showAmbientColumn ? this.visibleAmbientColumnWidth : 0;
            var sliverWidth = this.showAmbientColumn ? ScreenHelper.DpToPixels(10) : 0;
            var ambientColumnAndSliverWidth = args.AmbientColumnDisplay == AmbientColumnDisplayMode.Sliver ? sliverWidth : ambientColumnWidth;

            // List width counts only for a separate list column that is currently visible; details
            // width follows args.ShowingDetails rather than column visibility, so HideDetails
            // widens the map before its details column is hidden.
            var listColumnWidth = !this.MapAndListInSameColumn && this.GetColumn(CompositeFragmentType.List).IsVisible ? this.visibleListColumnWidth : 0;
            var detailsColumnWidth = args.ShowingDetails ? this.visibleDetailsColumnWidth : 0;

            // First throws if no column holds the map fragment.
            var mapColumn = this.Columns.First(c => c.ContainsFragment(CompositeFragmentType.Map));
            var layout = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.WrapContent, LinearLayout.LayoutParams.WrapContent);

            screenWidth -= ambientColumnAndSliverWidth;

            if (!this.MapAndListAndDetailsInSameColumn)
            {
                screenWidth -= listColumnWidth;
                screenWidth -= detailsColumnWidth;
            }

            // Clamped so a narrow screen never yields a negative width.
            screenWidth = Math.Max(screenWidth, 0);

            // Only the Resize animation animates the width, over 200 ms; every other case sets the
            // width immediately, applying layout params with WrapContent height.
            if (args.ScrollAnimation != ScrollAnimation.Resize)
            {
                layout.Width = screenWidth;
                mapColumn.Layout.LayoutParameters = layout;
            }
            else
            {
                var anim = new ResizeAnimation(mapColumn.Layout, screenWidth);
                anim.Duration = animationTime;
                mapColumn.Layout.StartAnimation(anim);
            }

            if (!args.DisableOnMapResized)
            {
                this.OnMapResized();
            }
        }

        /// <summary>
        /// Moves the scroller for the given direction: Left is x 0, and Right is the full screen
        /// width plus the ambient column width, for example 2000 + 400 = 2400 px. The work is
        /// queued through Task.Run and back onto the UI thread, so afterScroll runs after this call
        /// returns.
        /// </summary>
        private void Scroll(ScrollDirection scrollDirection, ScrollAnimation scrollAnimation, Action afterScroll = null)
        {
            var screenWidth = ScreenHelper.GetDimensions().X;

            var ambientColumnWidth = this.showAmbientColumn ? this.visibleAmbientColumnWidth : 0;

            // Cancelling a running animator fires its AnimationEnd handler, which runs that
            // scroll's afterScroll and clears the field, so the field may already be null at the
            // dispose below.
            if (this.animator != null)
            {
                this.animator.Cancel();
                this.animator?.Dispose();
                this.animator = null;
            }

            TaskActionsDroid.LogExceptions(Task.Run(() =>
            {
                var activity = ApplicationContext.Activity;

                activity.RunOnUi(() =>
                {
                    // Resize moves nothing here because ResizeMap animates the width; only the
                    // callback runs.
                    if (scrollAnimation == ScrollAnimation.Resize)
                    {
                        afterScroll?.Invoke();
                    }
                    else if (scrollAnimation == ScrollAnimation.Instant)
                    {
                        this.Scroller.ScrollTo(scrollDirection == ScrollDirection.Left ? 0 : screenWidth + ambientColumnWidth, 0);
                        afterScroll?.Invoke();
                    }
                    else if (scrollAnimation == ScrollAnimation.Scroll)
                    {
                        // A right scroll uses the scroller's own smooth scroll, and afterScroll
                        // runs at once rather than when the scroll ends.
                        if (scrollDirection == ScrollDirection.Right)
                        {
                            this.Scroller.SmoothScrollTo(scrollDirection == ScrollDirection.Left ? 0 : screenWidth + ambientColumnWidth, 0);
                            afterScroll?.Invoke();
                            return;
                        }

                        // A left scroll animates scrollX to 0 over 200 ms, and afterScroll waits
                        // for the animation to end, whether it finishes or is cancelled.
                        this.animator = ObjectAnimator.OfInt(this.Scroller, "scrollX", 0);

                        this.animator.SetDuration(animationTime);
                        this.animator.AnimationEnd += (sender, e) =>
                        {
                            afterScroll?.Invoke();
                            this.animator?.Dispose();
                            this.animator = null;
                        };

                        this.animator.Start();
                    }
                });
            }));
        }

        /// <summary>
        /// True when the column holding the map also holds the list; false when no column holds the
        /// map.
        /// </summary>
        protected bool MapAndListInSameColumn
        {
            get
            {
                var mapColumn = this.GetColumn(CompositeFragmentType.Map);

                return mapColumn != null && mapColumn.Fragments.Exists(f => f.Type == CompositeFragmentType.List);
            }
        }

        /// <summary>
        /// Also requires a Details fragment in that column; TrafficCountDetails does not count.
        /// </summary>
        protected bool MapAndListAndDetailsInSameColumn
        {
            get
            {
                var mapColumn = this.GetColumn(CompositeFragmentType.Map);

                return mapColumn != null && mapColumn.Fragments.Exists(f => f.Type == CompositeFragmentType.List) && mapColumn.Fragments.Exists(f => f.Type == CompositeFragmentType.Details);
            }
        }

        /// <summary>
        /// List only when both the list column and the list fragment are visible; anything else
        /// reports Map.
        /// </summary>
        public CompositeFragmentType SearchResultsView => !this.IsColumnVisible(CompositeFragmentType.List) || !this.IsFragmentVisible(CompositeFragmentType.List) ? CompositeFragmentType.Map : CompositeFragmentType.List;

        /// <summary>
        /// True when either details type has both its column and its fragment visible.
        /// </summary>
        public bool ShowingDetails => (this.IsColumnVisible(CompositeFragmentType.Details) && this.IsFragmentVisible(CompositeFragmentType.Details)) || (this.IsColumnVisible(CompositeFragmentType.TrafficCountDetails) && this.IsFragmentVisible(CompositeFragmentType.TrafficCountDetails));

        /// <summary>
        /// Prefers Details over TrafficCountDetails when both are visible, and falls back to
        /// Details when neither is.
        /// </summary>
        public CompositeFragmentType ShowingDetailsType => this.IsColumnVisible(CompositeFragmentType.Details) && this.IsFragmentVisible(CompositeFragmentType.Details) ? CompositeFragmentType.Details :
            this.IsColumnVisible(CompositeFragmentType.TrafficCountDetails) && this.IsFragmentVisible(CompositeFragmentType.TrafficCountDetails) ? CompositeFragmentType.TrafficCountDetails :
            CompositeFragmentType.Details;
        
        public Guid CompositeInstanceId { get; private set; }
        /// <summary>
        /// Stored ambient mode; DisplayDetails does not change it, so HideDetails and
        /// ToggleMapOrList can return to it.
        /// </summary>
        public AmbientColumnDisplayMode AmbientColumnDisplay { get; set; }

        protected void OnMapResized()
        {
            this.MapResized?.Invoke(this, new EventArgs());
        }

        protected void OnMapAndListShownTogether(bool together)
        {
            this.MapAndListShownTogether?.Invoke(this, together);
        }

        private TabletResultsCompositeFragmentNavigatorArgs GetArgs(AmbientColumnDisplayMode ambientColumnDisplay, CompositeFragmentType searchResultsView, bool showingDetails)
        {
            // Captures the current shared-column state at the moment the args are built.
            return new TabletResultsCompositeFragmentNavigatorArgs(ambientColumnDisplay, searchResultsView, showingDetails, this.MapAndListAndDetailsInSameColumn);
        }
    }

    internal class TabletResultsCompositeFragmentNavigatorArgs
    {
        /// <summary>
        /// The sliver is shown when details are open, or when all three share a column and the list
        /// is the view; the sliver forces Sliver mode, and Sliver scrolls Right while any other
        /// mode scrolls Left. Example: details closed, shared column and List view give ShowSliver
        /// true, Sliver, Right; with Map view the given mode is kept, scrolling Left unless that
        /// mode is Sliver.
        /// </summary>
        public TabletResultsCompositeFragmentNavigatorArgs(AmbientColumnDisplayMode ambientColumnDisplay, CompositeFragmentType searchResultsView, bool showingDetails, bool mapAndListAndDetailsInSameColumn)
        {
            this.ShowSliver = showingDetails || (mapAndListAndDetailsInSameColumn && searchResultsView == CompositeFragmentType.List);
            this.AmbientColumnDisplay = this.ShowSliver ? AmbientColumnDisplayMode.Sliver : ambientColumnDisplay;
            this.SearchResultsView = searchResultsView;
            this.ShowingDetails = showingDetails;
            this.ScrollDirection = this.AmbientColumnDisplay == AmbientColumnDisplayMode.Sliver ? ScrollDirection.Right : ScrollDirection.Left;
        }

        public bool ShowSliver { get; set; }
        public AmbientColumnDisplayMode AmbientColumnDisplay { get; set; }
        public CompositeFragmentType SearchResultsView { get; set; }
        public bool ShowingDetails { get; set; }
        public ScrollDirection ScrollDirection { get; set; }
        /// <summary>
        /// Not set by the constructor; each caller assigns it before use.
        /// </summary>
        public ScrollAnimation ScrollAnimation { get; set; }
        /// <summary>
        /// When true, ResizeMap skips raising MapResized.
        /// </summary>
        public bool DisableOnMapResized { get; set; }
    }
}
