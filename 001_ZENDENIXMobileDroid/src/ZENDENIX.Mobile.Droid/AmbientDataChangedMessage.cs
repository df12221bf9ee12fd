/*
 * Message that carries an AmbientData payload and exposes it as Data, read from the base Content.
 */
using ZENDENIX.Mobile.Shared;

namespace ZENDENIX.Mobile.Droid
{
	public class AmbientDataChangedMessage : GenericTinyMessage<AmbientData>
	{
		public AmbientData Data { get { return base.Content; } }

		public AmbientDataChangedMessage(object sender, AmbientData data) 
			: base(sender, data) { }
	}
}
