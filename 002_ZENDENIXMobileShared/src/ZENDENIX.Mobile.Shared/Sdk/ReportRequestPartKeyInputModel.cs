/*
 * Identifies one report part by its part type and an int id.
 */
using Newtonsoft.Json;

namespace ZENDENIX.Mobile.Shared.Sdk
{
	public class ReportRequestPartKeyInputModel
	{
		public ReportRequestPartKeyInputModel ()
		{
		}

		public ReportPartType PartType { get; set; }

		public int PartId { get; set; }

		public override string ToString ()
		{
			return $"{nameof (ReportRequestPartKeyInputModel)} {{ {nameof (PartType)}: {PartType}, {nameof (PartId)}: {PartId} }}";
		}
	}
}
