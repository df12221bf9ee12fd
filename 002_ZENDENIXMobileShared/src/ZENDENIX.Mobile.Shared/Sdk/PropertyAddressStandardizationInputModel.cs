/*
 * Bundles a location, search criteria and a list of AddressType values into one input; ToString
 * shows location and criteria only as "<object>" or "null".
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace ZENDENIX.Mobile.Shared.Sdk
{
	public class PropertyAddressStandardizationInputModel
	{
		public LocationModel Location { get; set; }
		public PropertySearchCriteriaModel Criteria { get; set; }
		public List<AddressType> AddressTypes { get; set; }

		public override string ToString()
		{
			return "PropertyAddressStandardizationInputModel { Location: " + (Location != null ? "<object>" : "null") + ", Criteria: " + (Criteria != null ? "<object>" : "null") + ", AddressTypes: " + (AddressTypes != null ? "<list with count " + AddressTypes.Count + ">" : "null") + " }";
		}
	}
}
