/*
 * Holds the outcome of an address standardisation: an action enum, a list of candidate matches, a
 * single match with its criteria and polygons, and optional zip place id, property id, org id and
 * listing id.
 */
using System;
using System.Collections.Generic;

namespace ZENDENIX.Mobile.Shared.Sdk
{
	public class PropertyAddressStandardizationResultModel
	{
		public List<LocationModel> Matches { get; set; }
		public LocationStandardizationAction Action { get; set; }
		public int? ZipPlaceId { get; set; }
		public int? PropertyId { get; set; }
		/// <summary>
		/// The single-match fields sit beside Matches as separate properties; this type does not
		/// enforce which are filled for a given Action.
		/// </summary>
		public LocationModel SingleMatch { get; set; }
		public PropertySearchCriteriaModel SingleMatchCriteria { get; set; }
		public List<GeoPolygonModel> SingleMatchPolygons { get; set; }
		public string OrgId { get; set; }
		public string ListingId { get; set; }

		/// <summary>
		/// ZipPlaceId and PropertyId print as empty text when absent; the Matches count comes last,
		/// after the single-match fields.
		/// </summary>
		public override string ToString()
		{
			return "PropertyAddressStandardizationResultModel { Action: " + Action + ", ZipPlaceId: " + ZipPlaceId + ", PropertyId: " + PropertyId + ", OrgId: " + OrgId + ", ListingId: " + ListingId + ", SingleMatch: " + (SingleMatch != null ? "<object>" : "null") + ", SingleMatchCriteria: " + (SingleMatchCriteria != null ? "<object>" : "null") + ", SingleMatchPolygons: " + (SingleMatchPolygons != null ? "<list with count " + SingleMatchPolygons.Count + ">" : "null") + ", Matches: " + (Matches != null ? "<list with count " + Matches.Count + ">" : "null") + " }";
		}
	}
}
