/*
 * Display signal matched by correlation id; its content is a new empty object on each
 * construction.
 */
using System;
using ZENDENIX.Mobile.Shared;

namespace ZENDENIX.Mobile.Droid
{
	public class FragmentDisplayMessage : FragmentCorrelatedMessage
	{
		public FragmentDisplayMessage(object sender, Guid correlationId)
			: base(sender, correlationId, new object()) { }
	}
}
