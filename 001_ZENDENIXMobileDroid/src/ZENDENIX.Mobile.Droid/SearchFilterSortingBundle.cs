/*
 * Holds the search criteria id, type, sort and saved-search state, refreshed in place from either
 * a property or a school search response. Both update methods change and return the same bundle,
 * so the caller must pass a non-null bundle whenever the response is non-null; a null response
 * leaves the bundle untouched. Neither update sets SortOptions.
 */
using System;
using System.Collections.Generic;

using ZENDENIX.Mobile.Shared;
using ZENDENIX.Mobile.Shared.Sdk;

namespace ZENDENIX.Mobile.Droid
{
    public class SearchFilterSortingBundle
    {
        public long SearchCriteriaId { get; set; }
        public SearchType SearchType { get; set; }
        public string SearchCriteriaAsString { get; set; }

        public int? SortColumnId { get; set; }
        public SortDirection? SortDirection { get; set; }

        public bool HasDefaultSort { get; set; }
        public List<SortColumnViewModel> SortOptions { get; set; }

        public bool HasDefaultFilters { get; set; }

        public bool IsSaved { get; set; }
        public long? SavedSearchCriteriaId { get; set; }

        public string UserDisplayName { get; set; }

        /// <summary>
        /// Updates/creates SearchFilterSortinBundle from a PropertySearchResponse object 
        /// </summary>
        public static SearchFilterSortingBundle UpdateFromSearchResponse(SearchFilterSortingBundle bundle, PropertySearchResponseView searchResponse)
        {
            if (searchResponse != null)
            {
                // The id is overwritten only when the response carries one, so an earlier id
                // survives a response without it.
                if (searchResponse.Criteria.SearchCriteriaId != null) bundle.SearchCriteriaId = searchResponse.Criteria.SearchCriteriaId.Value;
                bundle.SearchType = searchResponse.Criteria.SearchType.Value;
                bundle.SearchCriteriaAsString = searchResponse.Criteria.AsUnambiguousString;

                bundle.SortColumnId = searchResponse.Criteria.Sorting.CurrentSortColumnId;
                bundle.SortDirection = searchResponse.Criteria.Sorting.CurrentSortDirection;
                bundle.HasDefaultSort = searchResponse.HasDefaultSort;

                bundle.HasDefaultFilters = searchResponse.HasDefaultFilters;

                // A search counts as saved if the response says so or if its criteria came from a
                // saved source id above 0; for example, IsSaved false with source id 12 gives
                // IsSaved true and SavedSearchCriteriaId 12.
                bundle.IsSaved = searchResponse.IsSaved || (searchResponse.Criteria.SourceSearchCriteriaId > 0);
                bundle.SavedSearchCriteriaId = searchResponse.Criteria.SourceSearchCriteriaId;

                bundle.UserDisplayName = searchResponse.Criteria.SearchName;
            }
            return bundle;
        }

        /// <summary>
        /// Updates/creates SearchFillerSortingBundle from a PaginSchoolSearchResponse Object
        /// </summary>
        public static SearchFilterSortingBundle UpdateFromSearchResponse(SearchFilterSortingBundle bundle, PagingSchoolSearchResponse searchResponse)
        {
            if (searchResponse != null)
            {
                // School responses fill fewer fields: SortDirection, IsSaved and
                // SavedSearchCriteriaId keep whatever the bundle already held.
                if (searchResponse.SearchCriteriaId != null) bundle.SearchCriteriaId = searchResponse.SearchCriteriaId.Value;

                bundle.SearchType = (SearchType)searchResponse.SearchType;
                bundle.SearchCriteriaAsString = searchResponse.SearchCriteriaAsString;
                bundle.SortColumnId = searchResponse.CurrentSortColumnId;
                bundle.HasDefaultSort = searchResponse.IsDefaultSort;
                bundle.HasDefaultFilters = searchResponse.IsDefaultFilter;

                bundle.UserDisplayName = searchResponse.UserDisplayName;
            }
            return bundle;
        }



        public bool Initialized
        {
            get
            {
                // The default id of 0 means no response with a positive criteria id has been
                // applied yet.
                return SearchCriteriaId > 0;
            }
        }
    }
}
