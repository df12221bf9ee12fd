/*
 * Fetches a traffic point's details on a background task and fills a panel with the street, an
 * estimated cross street, the latest count and a history list. The constructor wires the history
 * and legend buttons. GetAndDisplay calls the SDK, then on the UI thread runs Display and swaps
 * the legend for the details. The button captions hold the toggle state: click handlers test for
 * "Hide", and the Update methods rewrite the caption. The flag passed at construction gates only
 * the outer details and legend panels.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using Android.Views;
using Android.Widget;
using AndroidX.Legacy.App;

using Microsoft.AppCenter.Analytics;

using ZENDENIX.Mobile.Droid.Adapters;
using ZENDENIX.Mobile.Shared;
using ZENDENIX.Mobile.Shared.Sdk;

namespace ZENDENIX.Mobile.Droid
{
	/// <summary>
	/// Encapsulates code for retrieving and displaying traffic count details.
	/// </summary>
	public class TrafficCountDetailsManager
	{
		#region Fields

		/// <summary>
		/// Created on the first Display that has counts; later displays push new results into it
		/// instead.
		/// </summary>
		private TrafficCountHistoryListAdapter trafficCountHistoryListAdapter;
		/// <summary>
		/// When false, UpdateDetailsVisibility and UpdateLegendVisibility do nothing.
		/// </summary>
		private bool displayDetailsAndLegendViewsOnMap;

		#endregion Fields

		#region Constructor

		public TrafficCountDetailsManager(View layoutView, bool displayDetailsAndLegendViewsOnMap)
		{
			this.displayDetailsAndLegendViewsOnMap = displayDetailsAndLegendViewsOnMap;
			AttachEvents(layoutView);
		}

		#endregion Constructor

		#region Public Methods

		/// <summary>
		/// Get and display details for a traffic point.
		/// </summary>
		/// <param name="layoutView">Layout view.</param>
		/// <param name="trafficPoint">Traffic point.</param>
		public void GetAndDisplay(View layoutView, TrafficPointViewModel trafficPoint)
		{
			// The same token goes to Task.Run, the SDK request and WaitForTask, so cancelling the
			// wait also cancels the request.
			var cts = new CancellationTokenSource();

			ApplicationContext.Activity.WaitForTask(TaskActionsDroid.LogExceptions(Task.Run(async () =>
			{
				TrafficPointDetailsViewModel trafficPointDetails = await DataSdk.Maps.GetTrafficPointDetailAsync(trafficPoint.TrafficPointId, cts.Token);

				// The await resumes on a pool thread, so view changes are marshalled back to the
				// UI thread.
				ApplicationContext.Activity.RunOnUi(() =>
				{
					// Falls back to the whole layout when it has no llContainerTrafficCount child.
					var containerView = layoutView.FindViewById<ViewGroup>(Resource.Id.llContainerTrafficCount) ?? layoutView;
					Display(containerView, trafficPointDetails);
					UpdateLegendVisibility(layoutView, false); // hide legend
					UpdateDetailsVisibility(layoutView, true); // show details
				});
			}, cts.Token)),
			"Retrieving traffic count details...", "Error retrieving traffic count details", cancellationTokenSource: cts);
		}

		/// <summary>
		/// Displays traffic count details.
		/// </summary>
		/// <param name="containerView">Container view.</param>
		/// <param name="trafficPointDetails">Traffic point details.</param>
		public void Display(View containerView, TrafficPointDetailsViewModel trafficPointDetails)
		{
			containerView.FindViewById<TextView>(Resource.Id.streetName).Text = trafficPointDetails.Street;
			containerView.FindViewById<TextView>(Resource.Id.crossStreet).Text = trafficPointDetails.EstimateCrossStreet;
			containerView.FindViewById<ViewGroup>(Resource.Id.crossStreetGroup).Visibility = !string.IsNullOrEmpty(trafficPointDetails.EstimateCrossStreet) ? ViewStates.Visible : ViewStates.Gone;
			containerView.FindViewById<TextView>(Resource.Id.crossStreetDirection).Text = trafficPointDetails.EstimateCrossStreetDirection;
			// A null distance leaves only " miles"; 0.456 becomes "0.46 miles".
			containerView.FindViewById<TextView>(Resource.Id.distance).Text = trafficPointDetails.EstimateDistanceFromCrossStreetInMiles?.ToString("N2") + " miles";
			// Shown only with a direction and a distance above zero; a null distance compares
			// false and hides the group.
			containerView.FindViewById<ViewGroup>(Resource.Id.crossStreetDistanceGroup).Visibility = (!string.IsNullOrEmpty(trafficPointDetails.EstimateCrossStreetDirection) && trafficPointDetails.EstimateDistanceFromCrossStreetInMiles > 0) ? ViewStates.Visible : ViewStates.Gone;

			var countGroup = containerView.FindViewById<ViewGroup>(Resource.Id.countGroup);
			var countHistoryLine = containerView.FindViewById<View>(Resource.Id.countHistoryLine);
            var showHistoryButton = containerView.FindViewById<DrawableButton>(Resource.Id.showHistoryButton);
			var historyListView = containerView.FindViewById<ListView>(Resource.Id.historyListView);
			var historyTypeCountMessage = containerView.FindViewById<TextView>(Resource.Id.historyTypeCountMessage);
            // The first count is treated as the current one, and the rest form the history.
            if (trafficPointDetails.TrafficCounts.Any())
			{
				var trafficCount = trafficPointDetails.TrafficCounts.First();
				containerView.FindViewById<TextView>(Resource.Id.countYear).Text = trafficCount.Year.ToString() + (trafficCount.IsEstimate ? "*" : "");
				// Portrait tablets that are not XLarge get the small icon; every other screen gets
				// the large one.
				if (ScreenHelper.IsTablet && ScreenHelper.IsPortrait && !ScreenHelper.IsXLarge)
				{
					containerView.FindViewById<CachedImageView>(Resource.Id.countImage).SetImageResource(trafficCount.Level.ToMapIconResource());
				}
				else
				{
					containerView.FindViewById<CachedImageView>(Resource.Id.countImage).SetImageResource(trafficCount.Level.ToLargeMapIconResource());
				}
				containerView.FindViewById<TextView>(Resource.Id.countDetails).Text = trafficCount.Count.ToString("N0");

				// Drops the current count, so 4 counts give 3 history rows.
				var allTrafficCounts = trafficPointDetails.TrafficCounts.Skip(1).ToList();
				// The adapter is attached to the list only once; later calls read it back from the
				// list view.
				if (trafficCountHistoryListAdapter == null)
				{
					trafficCountHistoryListAdapter = new TrafficCountHistoryListAdapter(Resource.Layout.row_traffic_point_count_item, allTrafficCounts);
					historyListView.Adapter = trafficCountHistoryListAdapter;
				}
				else
				{
					(historyListView.Adapter as TrafficCountHistoryListAdapter).UpdateResults(allTrafficCounts);
				}
				// Recomputed after each data change so the list height follows the new row count.
				historyListView.SetHeightBasedOnChildren();
			}

			countGroup.Visibility = trafficPointDetails.TrafficCounts.Any() ? ViewStates.Visible : ViewStates.Gone;
            // History controls need at least two counts, meaning one current count plus one
            // history row.
            countHistoryLine.Visibility = showHistoryButton.Visibility = trafficPointDetails.TrafficCounts.Count > 1 ? ViewStates.Visible : ViewStates.Gone;
            // The footnote appears when any count, current or historical, carries the estimate
            // asterisk.
            historyTypeCountMessage.Visibility = trafficPointDetails.TrafficCounts.Where(tc => tc.IsEstimate).Any() ? ViewStates.Visible : ViewStates.Gone;
			// Each Display opens the history whenever it exists, which also resets the button
			// caption to "Hide".
			UpdateHistoryVisibility(containerView, trafficPointDetails.TrafficCounts.Count > 1); // show or hide history list
		}

		#endregion Public Methods

		#region Private Methods

		/// <summary>
		/// Attaches the click handlers of the history and legend buttons.
		/// </summary>
		/// <param name="layoutView">Layout view.</param>
		private void AttachEvents(View layoutView)
		{
			// Without a layout, no handlers are attached.
			if (layoutView == null)
			{
				return;
			}

			var containerView = layoutView.FindViewById<ViewGroup>(Resource.Id.llContainerTrafficCount) ?? layoutView;

			DrawableButton showHistoryButton = containerView.FindViewById<DrawableButton>(Resource.Id.showHistoryButton);
			// The legend button is looked up on the whole layout, not the traffic count container.
			DrawableButton toggleLegendButton = layoutView.FindViewById<DrawableButton>(Resource.Id.toggleLegendButton);
			showHistoryButton.Click += (object sender, EventArgs e) =>
			{
				// A caption containing "Hide" means the history is open, so the click closes it,
				// and the reverse.
				bool show = showHistoryButton.Text.IndexOf("Hide") > -1;
				UpdateHistoryVisibility(layoutView, !show);
			};

			toggleLegendButton.Click += (object sender, EventArgs e) =>
			{
				bool show = toggleLegendButton.Text.IndexOf("Hide") > -1;
				UpdateLegendInnerVisibility(layoutView, !show);
			};
		}

		/// <summary>
		/// Updates the history visibility.
		/// </summary>
		/// <param name="layoutView">Layout view.</param>
		/// <param name="visible">If set to <c>true</c> visible.</param>
		private void UpdateHistoryVisibility(View layoutView, bool visible)
		{
			var button = layoutView.FindViewById<DrawableButton>(Resource.Id.showHistoryButton);
			ViewGroup historyGroup = layoutView.FindViewById<ViewGroup>(Resource.Id.historyGroup);
			ListView historyListView = layoutView.FindViewById<ListView>(Resource.Id.historyListView);
			// The chained assignment sets the group and the list to the same state.
			historyGroup.Visibility = historyListView.Visibility = visible ? ViewStates.Visible : ViewStates.Gone;
			if (visible)
			{
				historyListView.SetHeightBasedOnChildren();
			}

			// Visible gives "Hide Historical Counts" with the up arrow. The click handler reads
			// this caption on the next tap.
			button.Text = "{0} Historical Counts".WithFormat(!visible ? "Show" : "Hide");
			button.DrawableRight = !visible ? Resource.Drawable.img_down : Resource.Drawable.img_up;
		}

		/// <summary>
		/// Updates the details visibility.
		/// </summary>
		/// <param name="layoutView">Layout view.</param>
		/// <param name="visible">If set to <c>true</c> visible.</param>
		public void UpdateDetailsVisibility(View layoutView, bool visible)
		{
			if (displayDetailsAndLegendViewsOnMap)
			{
				ViewGroup containerTrafficCount = layoutView.FindViewById<ViewGroup>(Resource.Id.llContainerTrafficCount);
				// Details are hidden or shown only when the flag is set.
				containerTrafficCount.Visibility = visible ? ViewStates.Visible : ViewStates.Gone;
			}
		}

		/// <summary>
		/// Updates the legend visibility.
		/// </summary>
		/// <param name="layoutView">Layout view.</param>
		/// <param name="visible">If set to <c>true</c> visible.</param>
		public void UpdateLegendVisibility(View layoutView, bool visible)
		{
			if (displayDetailsAndLegendViewsOnMap)
			{
				// The outer legend panel follows the same flag as the details panel.
				ViewGroup llLegend = layoutView.FindViewById<ViewGroup>(Resource.Id.llLegend);
				llLegend.Visibility = visible ? ViewStates.Visible : ViewStates.Gone;
			}
		}

		/// <summary>
		/// Toggles legend visibility.
		/// </summary>
		/// <param name="layoutView">Layout view.</param>
		/// <param name="visible">If set to <c>true</c> visible.</param>
		public void UpdateLegendInnerVisibility(View layoutView, bool visible)
		{
			// The inner legend group toggles regardless of the flag, unlike llLegend.
			ViewGroup legendGroup = layoutView.FindViewById<ViewGroup>(Resource.Id.legendInnerGroup);
			legendGroup.Visibility = visible ? ViewStates.Visible : ViewStates.Gone;

			DrawableButton btn = layoutView.FindViewById<DrawableButton>(Resource.Id.toggleLegendButton);
			// The caption and arrow mirror the history button, so "Hide Legend" marks an open
			// legend.
			btn.Text = "{0} Legend".WithFormat(!visible ? "Show" : "Hide");
			btn.DrawableRight = !visible ? Resource.Drawable.img_down : Resource.Drawable.img_up;
		}

		/// <summary>
		/// Toggles legend and count details.
		/// </summary>
		/// <param name="layoutView">Layout view.</param>
		/// <param name="visible">If set to <c>true</c> visible.</param>
		public void UpdateVisibility(View layoutView, bool visible)
		{
			// Legend and details are opposite: true shows the legend and hides the details.
			UpdateLegendVisibility(layoutView, visible);
			UpdateDetailsVisibility(layoutView, !visible);
		}

		#endregion Private Methods
	}
}
