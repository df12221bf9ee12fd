/*
 * Result of a report request: a nullable id plus two flags.
 */
using Newtonsoft.Json;

namespace ZENDENIX.Mobile.Shared.Sdk
{
	public class ReportRequestViewModel
	{
		public ReportRequestViewModel ()
		{
		}

		/// <summary>
		/// Nullable, so a response can carry no id, for example alongside either flag below.
		/// </summary>
		public long? ReportId { get; set; }

		public bool IsReportAlreadyQueued { get; set; }

		public bool IsReportFrequencyCapped { get; set; }

		public override string ToString ()
		{
			return $"{nameof (ReportRequestViewModel)} {{ {nameof (ReportId)}: {ReportId}, {nameof (IsReportAlreadyQueued)}: {IsReportAlreadyQueued}, {nameof (IsReportFrequencyCapped)}: {IsReportFrequencyCapped} }}";
		}
	}
}
