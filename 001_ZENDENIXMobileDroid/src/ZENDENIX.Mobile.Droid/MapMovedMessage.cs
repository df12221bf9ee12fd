/*
 * Correlated map-moved notice whose bool content defaults to true when visible is omitted.
 */
using System;

namespace ZENDENIX.Mobile.Droid
{
	public class MapMovedMessage : FragmentCorrelatedMessage<bool>
	{
		public MapMovedMessage(object sender, Guid correlationId, bool visible = true)
			: base(sender, correlationId, visible) { }
	}
}
