/*
 * Holds one open-house entry: nullable start and end dates plus a preformatted time range and text
 * for remarks, type, refreshments and gate code.
 */
using System;
using Newtonsoft.Json;

namespace ZENDENIX.Mobile.Shared.Sdk
{
	public class OpenHouseViewModel
	{
		public DateTime? EndDate { get; set; }
		public DateTime? StartDate { get; set; }
		public string GateCode { get; set; }
		public string Refreshments { get; set; }
		public string Remarks { get; set; }
		/// <summary>
		/// Kept as its own string beside StartDate and EndDate; nothing here derives one from the
		/// other.
		/// </summary>
		public string TimeRange { get; set; }
		public string Type { get; set; }

		public override string ToString()
		{
			return "OpenHouseViewModel { StartDate: " + StartDate + ", EndDate: " + EndDate + ", TimeRange: " + TimeRange + ", Remarks: " + Remarks + ", Type: " + Type + ", Refreshments: " + Refreshments + ", GateCode: " + GateCode + " }";
		}
	}
}
