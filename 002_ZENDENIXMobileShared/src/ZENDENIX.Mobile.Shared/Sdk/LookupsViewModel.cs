/*
 * Holds two lists of int-valued lookups, one for active/new and one for recently closed status
 * durations; ToString reports each as "null" or its element count rather than its entries.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace ZENDENIX.Mobile.Shared.Sdk
{
	public class LookupsViewModel
	{
		public List<LookupViewModelOfInt32> PropertyStatusDurationActiveNewLookups { get; set; }
		public List<LookupViewModelOfInt32> PropertyStatusDurationRecentlyClosedLookups { get; set; }

		public override string ToString()
		{
			return "LookupsViewModel { PropertyStatusDurationActiveNewLookups: " + (PropertyStatusDurationActiveNewLookups != null ? "<list with count " + PropertyStatusDurationActiveNewLookups.Count + ">" : "null") + ", PropertyStatusDurationRecentlyClosedLookups: " + (PropertyStatusDurationRecentlyClosedLookups != null ? "<list with count " + PropertyStatusDurationRecentlyClosedLookups.Count + ">" : "null") + " }";
		}
	}
}
