/*
 * Pairs paging data with a page of recent property details. ToString shows Paging only as <object>
 * or null, and Properties only by count, e.g. <list with count 3>.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace ZENDENIX.Mobile.Shared.Sdk
{
	public class RecentPropertiesViewModel
	{
		public RecentPropertiesViewModel ()
		{
		}

		public PagingViewModel Paging { get; set; }

		public List<RecentPropertyDetailViewModel> Properties { get; set; }

		public override string ToString ()
		{
			return $"{nameof (RecentPropertiesViewModel)} {{ {nameof (Paging)}: {(Paging != null ? "<object>" : "null")}, {nameof (Properties)}: {(Properties != null ? "<list with count " + Properties.Count + ">" : "null")} }}";
		}
	}
}
