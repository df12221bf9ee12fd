using ZENDENIX.Mobile.Shared;

namespace ZENDENIX.Mobile.Droid
{
	public class ReportStatusChangedMessage : GenericTinyMessage<ReportStatusSummary>
	{
		/// <summary>
		/// The same object as Content, under a typed name.
		/// </summary>
		public ReportStatusSummary ReportStatusSummary { get { return base.Content; } }

		public ReportStatusChangedMessage (object sender, ReportStatusSummary reportStatusSummary) : base (sender, reportStatusSummary) { }
	}
}
