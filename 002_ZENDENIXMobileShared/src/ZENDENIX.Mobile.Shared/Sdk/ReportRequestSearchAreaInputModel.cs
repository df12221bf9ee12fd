/*
 * Holds optional identifiers for where a report applies: property, org and listing ids, school,
 * place or search area.
 */
using Newtonsoft.Json;

namespace ZENDENIX.Mobile.Shared.Sdk
{
	public class ReportRequestSearchAreaInputModel
	{
		public ReportRequestSearchAreaInputModel ()
		{
		}

		/// <summary>
		/// Every field is nullable or a string, so any combination, including none, can be set.
		/// </summary>
		public int? PropertyId { get; set; }

		public string OrgId { get; set; }

		public string ListingId { get; set; }

		public int? SchoolId { get; set; }

		public int? PlaceId { get; set; }

		public int? SearchAreaId { get; set; }

		public override string ToString ()
		{
			return $"{nameof (ReportRequestSearchAreaInputModel)} {{ {nameof (PropertyId)}: {PropertyId}, {nameof (OrgId)}: {OrgId}, {nameof (ListingId)}: {ListingId}, {nameof (SchoolId)}: {SchoolId}, {nameof (PlaceId)}: {PlaceId}, {nameof (SearchAreaId)}: {SearchAreaId} }}";
		}
	}
}
