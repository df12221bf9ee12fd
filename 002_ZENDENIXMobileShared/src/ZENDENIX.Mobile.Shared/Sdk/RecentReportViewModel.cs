/*
 * Adds a report type name, a display name and a nullable last-used time to ReportBaseViewModel.
 */
using System;
using Newtonsoft.Json;

namespace ZENDENIX.Mobile.Shared.Sdk
{
	public class RecentReportViewModel : ReportBaseViewModel
	{
		public RecentReportViewModel ()
		{
		}

		public string ReportTypeName { get; set; }

		public string DisplayName { get; set; }

		public DateTime? LastUsed { get; set; }

		/// <summary>
		/// Prints only this class's three properties; ReportId and the other base values are left
		/// out.
		/// </summary>
		public override string ToString ()
		{
			return $"{nameof (RecentReportViewModel)} {{ {nameof (ReportTypeName)}: {ReportTypeName}, {nameof (DisplayName)}: {DisplayName}, {nameof (LastUsed)}: {LastUsed} }}";
		}
	}
}
