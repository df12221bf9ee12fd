/*
 * Describes one report part as a node in a tree: Children holds nested parts of the same type, and
 * each node carries its part type, report type, id, label and cover-page/included flags.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace ZENDENIX.Mobile.Shared.Sdk
{
	public class MobileReportPartViewModel
	{
		public List<MobileReportPartViewModel> Children { get; set; }
		public ReportPartType PartType { get; set; }
		public ReportType ReportType { get; set; }
		public int PartId { get; set; }
		public string Label { get; set; }
		public bool IsCoverPage { get; set; }
		public bool IsIncluded { get; set; }

		/// <summary>
		/// Only the direct child count is printed, so ToString does not recurse down the tree.
		/// </summary>
		public override string ToString()
		{
			return "MobileReportPartViewModel { ReportType: " + ReportType + ", Label: " + Label + ", IsCoverPage: " + IsCoverPage + ", IsIncluded: " + IsIncluded + ", Children: " + (Children != null ? "<list with count " + Children.Count + ">" : "null") + ", PartType: " + PartType + ", PartId: " + PartId + " }";
		}
	}
}
