/*
 * Pairs a page of PropertyWithNotesViewModel entries with the PagingViewModel describing it;
 * ToString prints the paging presence and the entry count.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace ZENDENIX.Mobile.Shared.Sdk
{
	public class PropertiesWithNotesViewModel
	{
		public List<PropertyWithNotesViewModel> Properties { get; set; }
		public PagingViewModel Paging { get; set; }

		public override string ToString()
		{
			return "PropertiesWithNotesViewModel { Paging: " + (Paging != null ? "<object>" : "null") + ", Properties: " + (Properties != null ? "<list with count " + Properties.Count + ">" : "null") + " }";
		}
	}
}
