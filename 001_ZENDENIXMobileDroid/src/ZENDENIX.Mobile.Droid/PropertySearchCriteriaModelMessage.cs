/*
 * Carries search criteria as a correlated fragment message and exposes Content as
 * PropertySearchCriteriaModel; SearchContext starts as a default context that the sender can
 * adjust.
 */
using System;
using ZENDENIX.Mobile.Shared.Sdk;

namespace ZENDENIX.Mobile.Droid
{
	public class PropertySearchCriteriaModelMessage : FragmentCorrelatedMessage<PropertySearchCriteriaModel>
	{
		public PropertySearchCriteriaModel PropertySearchCriteriaModel { get { return base.Content; } }

		public PropertySearchContext SearchContext { get; set; }

		public PropertySearchCriteriaModelMessage(object sender, Guid correlationId, PropertySearchCriteriaModel criteria)
			: base(sender, correlationId, criteria)
		{
			SearchContext = new PropertySearchContext();
		}
	}
}
