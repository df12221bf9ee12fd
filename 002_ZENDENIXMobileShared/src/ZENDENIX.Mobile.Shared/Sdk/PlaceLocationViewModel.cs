/*
 * Pairs an optional place id with a text form of the location; ToString prints an absent id as
 * empty text.
 */
using Newtonsoft.Json;

namespace ZENDENIX.Mobile.Shared.Sdk
{
	public class PlaceLocationViewModel
	{
		public string AsUnambiguousString { get; set; }
		public int? PlaceId { get; set; }

		public override string ToString()
		{
			return "PlaceLocationViewModel { PlaceId: " + PlaceId + ", AsUnambiguousString: " + AsUnambiguousString + " }";
		}
	}
}
