/*
 * Message carrying the selected PropertyMapActionBar value as its content, with nothing else
 * attached.
 */
using ZENDENIX.Mobile.Shared;

namespace ZENDENIX.Mobile.Droid
{
	public class MapActionBarChangedMessage : GenericTinyMessage<UIEnums.PropertyMapActionBar>
	{
		public MapActionBarChangedMessage(object sender, UIEnums.PropertyMapActionBar content) 
			: base(sender, content) { } 
	}
}
