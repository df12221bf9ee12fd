/*
 * Holds seven place statistics charts (population change, household size, median age, female/male
 * and married/unmarried ratios, household and disposable income), each a
 * PlaceOverviewChartViewModel that may be null.
 */
using Newtonsoft.Json;

namespace ZENDENIX.Mobile.Shared.Sdk
{
	public class PlaceOverviewViewModel
	{
		public PlaceOverviewChartViewModel AverageDisposableIncomeChart { get; set; }
		public PlaceOverviewChartViewModel AverageHouseholdIncomeChart { get; set; }
		public PlaceOverviewChartViewModel AverageHouseholdSizeChart { get; set; }
		public PlaceOverviewChartViewModel FemaleMaleRatioChart { get; set; }
		public PlaceOverviewChartViewModel MarriedUnmarriedAdultsRatioChart { get; set; }
		public PlaceOverviewChartViewModel MedianAgeChart { get; set; }
		public PlaceOverviewChartViewModel PopulationChangeChart { get; set; }

		/// <summary>
		/// Each chart prints only as "&lt;object&gt;" or "null", in an order that differs from the
		/// declarations, so a log line shows which charts were set without their contents.
		/// </summary>
		public override string ToString()
		{
			return "PlaceOverviewViewModel { PopulationChangeChart: " + (PopulationChangeChart != null ? "<object>" : "null") + ", AverageHouseholdSizeChart: " + (AverageHouseholdSizeChart != null ? "<object>" : "null") + ", MedianAgeChart: " + (MedianAgeChart != null ? "<object>" : "null") + ", FemaleMaleRatioChart: " + (FemaleMaleRatioChart != null ? "<object>" : "null") + ", MarriedUnmarriedAdultsRatioChart: " + (MarriedUnmarriedAdultsRatioChart != null ? "<object>" : "null") + ", AverageHouseholdIncomeChart: " + (AverageHouseholdIncomeChart != null ? "<object>" : "null") + ", AverageDisposableIncomeChart: " + (AverageDisposableIncomeChart != null ? "<object>" : "null") + " }";
		}
	}
}
