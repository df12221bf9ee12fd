/*
 * Carries a list of partial comp inputs tied to one organisation id and listing id; ToString shows
 * the comps only by count.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace ZENDENIX.Mobile.Shared.Sdk
{
	public class PropertyAnalysisCompsInputModel
	{
		public List<PropertyAnalysisPartialCompInputModel> Comps { get; set; }
		public string OrgId { get; set; }
		public string ListingId { get; set; }

		public override string ToString()
		{
			return "PropertyAnalysisCompsInputModel { OrgId: " + OrgId + ", ListingId: " + ListingId + ", Comps: " + (Comps != null ? "<list with count " + Comps.Count + ">" : "null") + " }";
		}
	}
}
