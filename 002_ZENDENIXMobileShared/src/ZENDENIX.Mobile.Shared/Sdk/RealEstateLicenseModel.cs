/*
 * Holds one license as a state, a license number and an integer type id, which ToString prints
 * unchanged, with an empty value for a null string.
 */
using Newtonsoft.Json;

namespace ZENDENIX.Mobile.Shared.Sdk
{
	public class RealEstateLicenseModel
	{
		public RealEstateLicenseModel ()
		{
		}

		public string State { get; set; }

		public string LicenseNumber { get; set; }

		public int LicenseTypeId { get; set; }

		public override string ToString ()
		{
			return $"{nameof (RealEstateLicenseModel)} {{ {nameof (State)}: {State}, {nameof (LicenseNumber)}: {LicenseNumber}, {nameof (LicenseTypeId)}: {LicenseTypeId} }}";
		}
	}
}
