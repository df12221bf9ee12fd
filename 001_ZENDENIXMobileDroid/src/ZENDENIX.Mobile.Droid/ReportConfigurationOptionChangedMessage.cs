/*
 * Message carrying the changed ReportConfigurationOption as its content, with no extra properties.
 */
using ZENDENIX.Mobile.Shared;

namespace ZENDENIX.Mobile.Droid
{
	public class ReportConfigurationOptionChangedMessage : GenericTinyMessage<ReportConfigurationOption>
	{
		public ReportConfigurationOptionChangedMessage (object sender, ReportConfigurationOption content) 
			: base (sender, content) { }
	}
}
