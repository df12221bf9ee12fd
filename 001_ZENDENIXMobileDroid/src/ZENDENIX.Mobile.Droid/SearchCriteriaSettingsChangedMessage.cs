/*
 * Carries new SearchCriteriaSettings together with a correlation id, both passed to the
 * FragmentCorrelatedMessage base.
 */
using System;
using ZENDENIX.Mobile.Shared;

namespace ZENDENIX.Mobile.Droid
{
	public class SearchCriteriaSettingsChangedMessage : FragmentCorrelatedMessage<SearchCriteriaSettings>
	{
		public SearchCriteriaSettingsChangedMessage(object sender, Guid correlationId, SearchCriteriaSettings content)
			: base(sender, correlationId, content) { }
	}
}
