/*
 * Holds a postal address as five strings (two street lines, city, state and zip); ToString prints
 * them in street-to-zip order.
 */
using Newtonsoft.Json;

namespace ZENDENIX.Mobile.Shared.Sdk
{
	public class ProfileAddressViewModel
	{
		public string StreetAddressLine2 { get; set; }
		public string City { get; set; }
		public string State { get; set; }
		public string StreetAddress { get; set; }
		public string Zip { get; set; }

		public override string ToString()
		{
			return "ProfileAddressViewModel { StreetAddress: " + StreetAddress + ", StreetAddressLine2: " + StreetAddressLine2 + ", City: " + City + ", State: " + State + ", Zip: " + Zip + " }";
		}
	}
}
