/*
 * Message that carries the new connection state as its bool content, read back through
 * IsConnected.
 */
using ZENDENIX.Mobile.Shared;

namespace ZENDENIX.Mobile.Droid
{
	public class ConnectionChangedMessage : GenericTinyMessage<bool>
	{
		public bool IsConnected { get { return base.Content; } }

		public ConnectionChangedMessage (object sender, bool isConnected) : base (sender, isConnected) { }
	}
}
