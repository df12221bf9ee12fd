/*
 * Wraps a school search response so each loaded page is merged by the base class and also
 * broadcast as a SchoolSearchResponseMessage carrying only that page.
 */
namespace ZENDENIX.Mobile.Droid
{
	using System;
	using System.Collections.Generic;
	using ZENDENIX.Mobile.Shared;
	using ZENDENIX.Mobile.Shared.Sdk;

	public class PagingSchoolSearchResponse : SchoolSearchResponseView
	{
		#region Constructors
		public PagingSchoolSearchResponse()
		{
			Results = new List<SchoolViewModel>();
		}

		public PagingSchoolSearchResponse(SchoolSearchResponseView response)
			: base(response)
		{
		}
		#endregion

		#region Methods
		public void NextPageLoaded(SchoolSearchResponseView response)
		{
			base.NextPageLoaded(response);

			var message = new SchoolSearchResponseMessage(this, Guid.Empty, new PagingSchoolSearchResponse(response));
			// Marks the message as a paged append that keeps the current selection.
			message.SearchContext.ClearSelection = false;
			message.SearchContext.PagedResults = true;
			ServiceLocator.Get<ITinyMessengerHub>().PublishAsync(message);

			if (response == null)
				TaskActionsDroid.ToastError("Error retrieving search results");
		}
		#endregion
	}
}
