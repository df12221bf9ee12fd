/*
 * Carries the chosen SortColumnViewModel with a correlation id, both handed straight to the
 * correlated base message.
 */
using System;
using ZENDENIX.Mobile.Shared.Sdk;

namespace ZENDENIX.Mobile.Droid
{
	public class SortOptionChangedMessage : FragmentCorrelatedMessage<SortColumnViewModel>
	{
		public SortOptionChangedMessage(object sender, Guid correlationId, SortColumnViewModel content)
			: base(sender, correlationId, content) { }
	}
}
