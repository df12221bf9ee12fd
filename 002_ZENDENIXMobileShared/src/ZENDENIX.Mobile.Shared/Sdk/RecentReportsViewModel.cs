/*
 * Pairs paging data with a page of recent reports. ToString shows Paging as <object> or null and
 * Reports by count, so an empty list reads <list with count 0>.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace ZENDENIX.Mobile.Shared.Sdk
{
	public class RecentReportsViewModel
	{
		public RecentReportsViewModel ()
		{
		}

		public PagingViewModel Paging { get; set; }

		public List<RecentReportViewModel> Reports { get; set; }

		public override string ToString ()
		{
			return $"{nameof (RecentReportsViewModel)} {{ {nameof (Paging)}: {(Paging != null ? "<object>" : "null")}, {nameof (Reports)}: {(Reports != null ? "<list with count " + Reports.Count + ">" : "null")} }}";
		}
	}
}
