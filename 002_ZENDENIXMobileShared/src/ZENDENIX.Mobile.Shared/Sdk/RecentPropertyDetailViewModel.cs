/*
 * Extends the search detail model with the view time and device mode. ToString prints only these
 * two added properties and no inherited ones.
 */
using System;
using Newtonsoft.Json;

namespace ZENDENIX.Mobile.Shared.Sdk
{
	public class RecentPropertyDetailViewModel : PropertySearchDetailViewModel
	{
		public RecentPropertyDetailViewModel ()
		{
		}

		public DateTime ViewDateTime { get; set; }

		public DeviceMode DeviceMode { get; set; }

		public override string ToString ()
		{
			return $"{nameof (RecentPropertyDetailViewModel)} {{ {nameof (ViewDateTime)}: {ViewDateTime}, {nameof (DeviceMode)}: {DeviceMode} }}";
		}
	}
}
