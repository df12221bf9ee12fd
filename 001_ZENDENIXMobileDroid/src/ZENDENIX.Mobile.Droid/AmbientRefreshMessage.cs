/*
 * Refresh signal with no payload; its bool content is always fixed to true.
 */
using ZENDENIX.Mobile.Shared;

namespace ZENDENIX.Mobile.Droid
{
	public class AmbientRefreshMessage : GenericTinyMessage<bool>
	{
		public AmbientRefreshMessage(object sender)
			: base(sender, true) { }
	}
}
