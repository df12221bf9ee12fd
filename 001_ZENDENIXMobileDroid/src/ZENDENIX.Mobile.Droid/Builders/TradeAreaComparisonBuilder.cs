/*
 * Builds the place overview panel: a chart picker on top and, below it, bar rows drawn from
 * weighted TextViews. Tablets get a single-choice list and phones get a spinner; both are filled
 * with ChartKeys. currentIndex is static, so the last chosen chart is preselected in every panel
 * created afterwards. It indexes ChartValues, so keys and values must line up. Update fills the
 * texts and rebuilds the rows, and CreateChartRow works out the bar weights.
 */
using System;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using ZENDENIX.Mobile.Shared;
using ZENDENIX.Mobile.Shared.Sdk;

namespace ZENDENIX.Mobile.Droid.Adapters
{
	public static class TradeAreaComparisonBuilder
	{
		/// <summary>
		/// Shared by all panels for the life of the process; it is not reset per property.
		/// </summary>
		static int currentIndex;

		public static View Create(PropertyDetailsAdapterBundle bundle)
		{
			var view = ((LayoutInflater)ApplicationContext.Activity.GetSystemService(Context.LayoutInflaterService)).Inflate(Resource.Layout.include_place_overview, null);
			var viewHolder = new TradeAreaComparisonReportViewHolder
			{
				Description = view.FindViewById<TextView>(Resource.Id.chart_description),
				Source = view.FindViewById<TextView>(Resource.Id.chart_source),
				UpdateFrequency = view.FindViewById<TextView>(Resource.Id.chart_update_frequency),
				ChartContainer = view.FindViewById<LinearLayout>(Resource.Id.chart_container)
			};

			// On tablets the list is sized to its children and the current entry is checked both
			// at creation and on every click.
			if (ScreenHelper.IsTablet)
			{
				var spinnerAdapter = new ArrayAdapter(Application.Context, Resource.Layout.spinner_layout_tablet, Android.Resource.Id.Text1, bundle.Data.FullDetails.PlaceOverview.ChartKeys());
				var listview = view.FindViewById<ListView>(Resource.Id.places_list);
				listview.Adapter = spinnerAdapter;
				listview.ChoiceMode = ChoiceMode.Single;
				listview.SetSelection(currentIndex);
				listview.SetItemChecked(currentIndex, true);
				listview.SetHeightBasedOnChildren();

				listview.ItemClick += (sender, e) =>
				{
					currentIndex = e.Position;
					listview.SetItemChecked(currentIndex, true);
					Update(bundle.Data.FullDetails.PlaceOverview.ChartValues()[currentIndex], viewHolder);
				};
			}
			else
			{
				var spinnerAdapter = new ArrayAdapter(Application.Context, Resource.Layout.spinner_layout, bundle.Data.FullDetails.PlaceOverview.ChartKeys());
				var spinner = view.FindViewById<Spinner>(Resource.Id.places_list_spinner);
				spinner.Adapter = spinnerAdapter;
				spinner.SetSelection(currentIndex);
				spinner.ItemSelected += (sender, e) =>
				{
					currentIndex = e.Position;
					Update(bundle.Data.FullDetails.PlaceOverview.ChartValues()[currentIndex], viewHolder);
				};
			}

			// Draws the chart for the stored index right away.
			Update(bundle.Data.FullDetails.PlaceOverview.ChartValues()[currentIndex], viewHolder);
			return view;
		}

		/// <summary>
		/// The source and frequency lines are hidden when their text is empty. Old rows are removed
		/// before rebuilding. Only the first chart is used, and its first series sets the row count
		/// and the scale.
		/// </summary>
		static void Update(PlaceOverviewChartViewModel data, TradeAreaComparisonReportViewHolder viewHolder)
		{
			viewHolder.Description.Text = data.ChartDescription;
			viewHolder.Source.SetTextWithVisibility("Source: {0}".WithFormat(data.DataSourceDescription), visibilityEvaluator: () => 
			{
				return !string.IsNullOrEmpty(data.DataSourceDescription);
			});
			viewHolder.UpdateFrequency.SetTextWithVisibility("Update Frequency: {0}".WithFormat(data.UpdateFrequencyDescription), visibilityEvaluator: () =>
			{
				return !string.IsNullOrEmpty(data.UpdateFrequencyDescription);
			});
			viewHolder.ChartContainer.RemoveAllViews();

			if (data.HasData())
			{
				var chart = data.Charts.First();
				var series = chart.Series.First();
				var layoutParams = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.MatchParent, LinearLayout.LayoutParams.WrapContent);

				for (int i = 0; i < series.DataPoints.Count; i++)
				{
					// Row i takes point i of the first series, and also point i of the second
					// series when the chart has more than one series. Any further series are not
					// shown.
					var points = (chart.Series.Count == 1 ? new ChartPointViewModel[] { chart.Series[0].DataPoints[i] } : new ChartPointViewModel[] { chart.Series[0].DataPoints[i], chart.Series[1].DataPoints[i] }).ToList();
					viewHolder.ChartContainer.AddView(CreateChartRow(series, points), layoutParams);
				}
			}
		}

		/// <summary>
		/// Weights are relative to the first series. For values 40, -10 and 20, maxValue is 40, the
		/// tick is 10 and the negative offset is 10. So 20 gets left 10, right 10 and remaining 20;
		/// 40 gets 10, 30 and 0; -10 gets left 10, right 0 and remaining 30. Each row's weights add
		/// up to 40.
		/// </summary>
		static View CreateChartRow(ChartSeriesViewModel series, System.Collections.Generic.List<ChartPointViewModel> points)
		{
			var rowView = ((LayoutInflater)ApplicationContext.Activity.GetSystemService(Context.LayoutInflaterService)).Inflate(Resource.Layout.layout_place_overview_data_row, null);
			var txtRowLabel = rowView.FindViewById<TextView>(Resource.Id.row_label);

			var txtValue1Left = rowView.FindViewById<TextView>(Resource.Id.row_value_1_left);
			var txtValue1Right = rowView.FindViewById<TextView>(Resource.Id.row_value_1_right);
			var txtValue2Right = rowView.FindViewById<TextView>(Resource.Id.row_value_2_right);

			// The largest absolute value is split into four ticks.
			double maxValue = series.DataPoints.Max(p => Math.Abs(p.Y_Value));
			double seriesTickInterval = maxValue / 4;

			double zeroOffsetLeft = series.DataPoints.Any(p => p.Y_Value < 0) ? series.DataPoints.Where(p => p.Y_Value < 0).Max(p => Math.Abs(p.Y_Value)) : 0;
			// Always reserve 25% for negative.
			if (zeroOffsetLeft > 0)
				zeroOffsetLeft = Math.Max(zeroOffsetLeft, seriesTickInterval);

			ChartPointViewModel pt1 = points[0];
		
			double pt1ValueRight = Math.Max(Math.Abs(pt1.Y_Value), seriesTickInterval) - zeroOffsetLeft;

			txtRowLabel.Text = pt1.X_Label;

			//With a single value, a negative one is shown on the left
			if (points.Count == 1)
			{
				// Negative values get their label on the left bar only when the row has a single
				// point.
				txtValue1Left.Text = pt1.Y_Value < 0 ? pt1.Y_Label : "";
				txtValue1Left.SetLayoutWeight(zeroOffsetLeft);
				txtValue1Left.SetBackgroundColor(Resource.Color.salesIndicatorStart);
			}
				
			//First value text display. If there are two values we want to have whatever index 0 is and if there is one we want to have the full number
			txtValue1Right.Text = points.Count == 1 ? pt1.Y_Label : pt1.Y_Label.GetIndexedValueOf(0, ":");

			//The max value in the axis in this row is the total weight of in the view from left to right
			txtValue1Right.SetLayoutWeight(pt1.Y_Value >= 0 ? pt1ValueRight : 0);
			txtValue1Right.SetBackgroundColor(Resource.Color.salesIndicatorEnd);

			//If there is only one value, return here.
			if (points.Count == 1)
			{
				//Remaining space is what the max value is - the offset
				double remainingSpace = maxValue - pt1ValueRight - zeroOffsetLeft;
				txtValue2Right.SetLayoutWeight(remainingSpace);
				return rowView;
			}

			//Otherwise, the second value is the second entry
			ChartPointViewModel pt2 = points[1];
			// The second bar is at least one tick wide and is not reduced by the negative offset.
			double pt2ValueRight = Math.Max(Math.Abs(pt2.Y_Value), seriesTickInterval);

			//Right side is just the label
			txtValue2Right.Text = pt2.Y_Label.GetIndexedValueOf(1, ":");
			txtValue2Right.SetLayoutWeight(pt2ValueRight);
			txtValue2Right.SetBackgroundColor(Resource.Color.salesIndicatorStart);
	

			return rowView;
		}

		/// <summary>
		/// Assumes the TextView sits in a LinearLayout. The parameters are assigned back so the new
		/// weight takes effect.
		/// </summary>
		static void SetLayoutWeight(this TextView tv, double weight)
		{
			var layoutParams = (LinearLayout.LayoutParams)tv.LayoutParameters;
			layoutParams.Weight = (float)weight;
			tv.LayoutParameters = layoutParams;
		}

		/// <summary>
		/// Holds the description, source, frequency and chart container views of one panel, which
		/// its click and selection handlers capture.
		/// </summary>
		class TradeAreaComparisonReportViewHolder
		{
			public TextView Description { get; set; }
			public TextView Source { get; set; }
			public TextView UpdateFrequency { get; set; }
			public LinearLayout ChartContainer { get; set; }
		}
	}
}
