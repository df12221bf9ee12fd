/*
 * Message carrying a new GeoPointModel location as its content, with no additional properties.
 */
using ZENDENIX.Mobile.Shared;
using ZENDENIX.Mobile.Shared.Sdk;

namespace ZENDENIX.Mobile.Droid
{
	public class LocationChangedMessage : GenericTinyMessage<GeoPointModel>
	{
		public LocationChangedMessage (object sender, GeoPointModel content)
			: base (sender, content) { }
	}
}
