/*
 * Builds and updates SchoolSearchCriteriaModel requests. Default gives a first page sized from
 * AuthContext settings, and other helpers re-sort or page an existing search identified by its
 * SearchCriteriaId. The model can also be synced from a server response and hashed over its
 * fields.
 */
using System;
using ZENDENIX.Mobile.Shared.Sdk;
using ZENDENIX.Mobile.Shared;

namespace ZENDENIX.Mobile.Shared
{
    public static class SchoolSearchCriteriaUtilities
    {
        /// <summary>
        /// Updates (mutates) the criteria search object with the supplied search response
        /// </summary>
        public static void UpdateFromSearchResponse(this SchoolSearchCriteriaModel model, SchoolSearchesViewModel response)
        {
            model.Paging = response.Paging.ToPagingInputModel();
            model.SearchCriteriaId = response.SearchCriteriaId;
            model.SearchType = response.SearchType;
            // Sorting may be absent on the model. Creating it here keeps any existing sort
            // direction while taking the column from the response.
            if (model.Sorting == null)
            {
                model.Sorting = new SortingModel();
            }
            model.Sorting.CurrentSortColumnId = response.CurrentSortColumnId;
        }

        public static SchoolSearchCriteriaModel Default()
        {
            return new SchoolSearchCriteriaModel
            {
                Paging = new PagingInputModel { CurrentPageIndex = 0, CurrentPageSize = AuthContext.Settings.SearchResultsPageSize }
            };
        }

        public static SchoolSearchCriteriaModel ForUpdatedSort(SortingModel sortingInformation, long searchCriteriaId)
        {
            var request = Default();
            // SearchType is cleared, so the request carries only the stored search's id and the
            // new sort.
            request.SearchType = null;
            request.Sorting = sortingInformation;
            request.SearchCriteriaId = searchCriteriaId;
            return request;
        }

        public static SchoolSearchCriteriaModel ForNextPageOfResults(long searchCriteriaId, PagingInputModel paging)
        {
            var request = Default();
            request.SearchCriteriaId = searchCriteriaId;
            request.CriteriaType = null;
            request.SearchType = null;

            int pageSize = paging.CurrentPageSize;
            // The next page index is capped at LastPageIndex, so asking past the end repeats the
            // last page: a current index of 4 with a last index of 4 requests 4 again. The
            // caller's page size replaces the settings default.
            int currentPageIndex = paging.CurrentPageIndex + 1;

            if (currentPageIndex > paging.LastPageIndex)
            {
                currentPageIndex = paging.LastPageIndex;
            }

            request.Paging = new PagingInputModel();
            request.Paging.CurrentPageIndex = currentPageIndex;
            request.Paging.CurrentPageSize = pageSize;
            return request;
        }

        public static int HashCode(this SchoolSearchCriteriaModel model)
        {
            // Fields are combined with the 17/23 multiply-add pattern, and unchecked lets the
            // multiplication wrap on overflow. The name and id contribute only when present, while
            // the three school-level flags and SearchType always do.
            unchecked
            {
                int hash = 17; //ODD PRIME applied below
                if (!string.IsNullOrEmpty(model.SchoolName))
                {
                    hash = (hash * 23) + model.SchoolName.GetHashCode();
                }
                if (model.SearchCriteriaId != null)
                {
                    hash = (hash * 23) + model.SearchCriteriaId.Value.GetHashCode();
                }
                hash = (hash * 23) + model.IncludeHighSchools.GetHashCode();
                hash = (hash * 23) + model.IncludeMiddleSchools.GetHashCode();
                hash = (hash * 23) + model.IncludeElementarySchools.GetHashCode();
                hash = (hash * 23) + model.SearchType.GetHashCode();
                return hash;
            }
        }
    }
}
