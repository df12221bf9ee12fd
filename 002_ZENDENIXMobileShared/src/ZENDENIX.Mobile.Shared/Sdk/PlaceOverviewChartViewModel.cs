/*
 * Describes one chart for a place: names and descriptions of the chart, its data source and update
 * frequency, the place's short name, an AddressType, and a list of ChartAreaViewModel entries.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace ZENDENIX.Mobile.Shared.Sdk
{
	public class PlaceOverviewChartViewModel
	{
		public string ChartName { get; set; }
		public string ChartDescription { get; set; }
		public string DataSourceDescription { get; set; }
		public string UpdateFrequencyDescription { get; set; }
		public string PlaceShortName { get; set; }
		public AddressType AddressType { get; set; }
		public List<ChartAreaViewModel> Charts { get; set; }

		/// <summary>
		/// Shows Charts only by count, e.g. "&lt;list with count 4&gt;", never its entries.
		/// </summary>
		public override string ToString()
		{
			return "PlaceOverviewChartViewModel { ChartName: " + ChartName + ", ChartDescription: " + ChartDescription + ", DataSourceDescription: " + DataSourceDescription + ", UpdateFrequencyDescription: " + UpdateFrequencyDescription + ", PlaceShortName: " + PlaceShortName + ", AddressType: " + AddressType + ", Charts: " + (Charts != null ? "<list with count " + Charts.Count + ">" : "null") + " }";
		}
	}
}
