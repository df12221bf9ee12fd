/*
 * Groups a report's parts and parameters as two lists, either of which may be null.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace ZENDENIX.Mobile.Shared.Sdk
{
	public class ReportMetadataViewModel
	{
		public ReportMetadataViewModel ()
		{
		}

		public List<MobileReportPartViewModel> ReportParts { get; set; }

		public List<ReportMetadataParameterViewModel> ReportParameters { get; set; }

		public override string ToString ()
		{
			return $"{nameof (ReportMetadataViewModel)} {{ {nameof (ReportParts)}: {(ReportParts != null ? "<list with count " + ReportParts.Count + ">" : "null")}, {nameof (ReportParameters)}: {(ReportParameters != null ? "<list with count " + ReportParameters.Count + ">" : "null")} }}";
		}
	}
}
