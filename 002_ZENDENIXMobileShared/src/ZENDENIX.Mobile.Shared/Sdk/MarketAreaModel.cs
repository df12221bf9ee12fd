/*
 * Pairs a required place id with an optional market area id, a name, a property mode and a default
 * flag.
 */
using Newtonsoft.Json;

namespace ZENDENIX.Mobile.Shared.Sdk
{
	public class MarketAreaModel
	{
		public bool IsDefault { get; set; }
		public int PlaceId { get; set; }
		/// <summary>
		/// Nullable, so ToString shows empty text when absent, while PlaceId always prints a
		/// number, 0 if unset.
		/// </summary>
		public int? MarketAreaId { get; set; }
		public string MarketName { get; set; }
		public PropertyMode PropertyMode { get; set; }

		public override string ToString()
		{
			return "MarketAreaModel { MarketAreaId: " + MarketAreaId + ", PropertyMode: " + PropertyMode + ", PlaceId: " + PlaceId + ", MarketName: " + MarketName + ", IsDefault: " + IsDefault + " }";
		}
	}
}
