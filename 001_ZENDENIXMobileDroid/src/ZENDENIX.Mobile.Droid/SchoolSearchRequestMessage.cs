/*
 * A message asking for a school search: it carries the search input as its correlated content,
 * plus a SearchContext saying how the results are to be shown, which starts with the map move,
 * selection clear and scroll switched on.
 */
using System;
using ZENDENIX.Mobile.Shared.Sdk;

namespace ZENDENIX.Mobile.Droid
{
	public class SchoolSearchRequestMessage : FragmentCorrelatedMessage<SchoolSearchInputModel>
	{
		public SchoolSearchInputModel SchoolSearchRequest { get { return base.Content; } }

		public SchoolSearchContext SearchContext { get; set; }

		public SchoolSearchRequestMessage(object sender, Guid correlationId, SchoolSearchInputModel request)
			: base(sender, correlationId, request)
		{
			SearchContext = new SchoolSearchContext();
		}

		/// <summary>
		/// Wraps saved criteria as search input, taking over its id as SearchCriteriaId and keeping
		/// the criteria themselves as the user's entry.
		/// </summary>
		public SchoolSearchRequestMessage(object sender, Guid correlationId, SchoolSearchCriteriaModel criteria)
			: this(sender, correlationId, new SchoolSearchInputModel { SearchCriteriaId = (int?)criteria.SearchCriteriaId, UserEnteredCriteria = criteria })
		{
		}
	}
}
