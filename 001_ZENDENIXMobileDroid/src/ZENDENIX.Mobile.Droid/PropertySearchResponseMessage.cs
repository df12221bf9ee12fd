/*
 * Carries a search response as a correlated fragment message and exposes Content as
 * PropertySearchResponse; SearchContext starts as a new default context unless a sender replaces
 * it.
 */
using System;
using ZENDENIX.Mobile.Shared;

namespace ZENDENIX.Mobile.Droid
{
	public class PropertySearchResponseMessage : FragmentCorrelatedMessage<PropertySearchResponseView>
	{
		public PropertySearchResponseView PropertySearchResponse { get { return base.Content; } }

		public PropertySearchContext SearchContext { get; set; }

		public PropertySearchResponseMessage(object sender, Guid correlationId, PropertySearchResponseView response)
			: base(sender, correlationId, response)
		{
			SearchContext = new PropertySearchContext();
		}
	}
}
