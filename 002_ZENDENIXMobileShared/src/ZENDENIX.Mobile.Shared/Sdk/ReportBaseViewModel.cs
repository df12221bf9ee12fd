/*
 * Base for report view models: a long id, type, status, URL and an optional property id.
 */
using Newtonsoft.Json;

namespace ZENDENIX.Mobile.Shared.Sdk
{
	public class ReportBaseViewModel
	{
		public ReportBaseViewModel ()
		{
		}

		public long ReportId { get; set; }

		public ReportType ReportType { get; set; }

		public ReportStatus ReportStatus { get; set; }

		public string ReportUrl { get; set; }

		/// <summary>
		/// Nullable, so a report need not refer to a property.
		/// </summary>
		public int? PropertyId { get; set; }

		public override string ToString ()
		{
			return $"{nameof (ReportBaseViewModel)} {{ {nameof (ReportId)}: {ReportId}, {nameof (ReportType)}: {ReportType}, {nameof (ReportStatus)}: {ReportStatus}, {nameof (ReportUrl)}: {ReportUrl}, {nameof (PropertyId)}: {PropertyId} }}";
		}
	}
}
