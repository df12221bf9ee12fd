/*
 * A message carrying a paged school search response under the request's correlation id, with a
 * fresh default SearchContext the sender can replace before publishing.
 */
using System;

namespace ZENDENIX.Mobile.Droid
{
	public class SchoolSearchResponseMessage : FragmentCorrelatedMessage<PagingSchoolSearchResponse>
	{
		public PagingSchoolSearchResponse SchoolSearchResponse { get { return base.Content; } }

		public SchoolSearchContext SearchContext { get; set; }

		public SchoolSearchResponseMessage(object sender, Guid correlationId, PagingSchoolSearchResponse response)
			: base(sender, correlationId, response)
		{
			SearchContext = new SchoolSearchContext();
		}
	}
}
