/*
 * Extends a property search result so that each loaded page also updates the search criteria and
 * announces the page over the messenger hub. A view made from an existing response through the
 * copying constructor is marked as loaded. The empty constructor starts with no results and
 * IsLoaded false.
 */
using ZENDENIX.Mobile.Shared;
using ZENDENIX.Mobile.Shared.Sdk;
using System;
using System.Collections.Generic;

namespace ZENDENIX.Mobile.Droid
{
    /// <summary>
    /// Represents property search results, and all logic for paging and selected properties.
    /// </summary>
    public class PagingPropertySearchResponseView : PropertySearchResponseView
    {
        public bool IsLoaded { get; set; }

        public PagingPropertySearchResponseView()
        {
            this.Results = new List<PropertySearchDetailViewModel>();
        }

        public PagingPropertySearchResponseView(PropertySearchResponseView response) : base(response.Criteria, response)
        {
            this.IsLoaded = true;
        }

        public override void NextPageLoaded(IPagedSearchResults response)
        {
            base.NextPageLoaded(response);

            PropertySearchCriteriaUtilities.UpdateFromSearchResponse(this.Criteria, response as PropertySearchResponseView);

            ITinyMessengerHub messenger = ServiceLocator.Get<ITinyMessengerHub>();
            // The message is sent even when response is null or is not a
            // PropertySearchResponseView, and PublishAsync is not awaited; the error toast below
            // comes after the publish.
            var propertySearchResponseMessage = new PropertySearchResponseMessage(this, Guid.Empty, response as PropertySearchResponseView);
            propertySearchResponseMessage.SearchContext.ClearSelection = false;
            propertySearchResponseMessage.SearchContext.PagedResults = true;
            messenger.PublishAsync(propertySearchResponseMessage);

            if (response == null)
                TaskActionsDroid.ToastError("Error retrieving search results");
        }
    }
}
