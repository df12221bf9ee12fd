/*
 * Holds the state of a school search result screen: the latest paged response, sort and filter
 * settings, the selected school, and map traffic data. Both search methods call the SDK and pass
 * its view model through Update. Update wraps it, copies it into the existing SearchResponse and
 * rebuilds FilterSortingBundle from it.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using ZENDENIX.Mobile.Shared;
using ZENDENIX.Mobile.Shared.Sdk;

namespace ZENDENIX.Mobile.Droid.Fragments
{
    public class SchoolResultsFragmentBundle: ListFragmentBundleBase
    {
        public SchoolResultsFragmentBundle()
        {
            // Both are created up front, so Update can copy into SearchResponse and pass
            // FilterSortingBundle on without null checks.
            FilterSortingBundle = new SearchFilterSortingBundle();
            SearchResponse = new PagingSchoolSearchResponse();
        }

        public PagingSchoolSearchResponse SearchResponse { get; set; }
        public SchoolSearchInputModel OriginalSearchCriteria { get; set; }
        public SearchFilterSortingBundle FilterSortingBundle { get; set; }
        public CompositeFragmentType SearchResultsView { get; set; }

        public SchoolViewModel SelectedSchool { get; set; }

        public bool ShowingMapActions { get; set; }
        public bool TrafficCountsEnabled { get; set; }
        public TrafficPointViewModel SelectedTrafficPoint { get; set; }
        public List<TrafficPointViewModel> TrafficPoints { get; set; }

        public async Task<PagingSchoolSearchResponse> ExecuteSearchAsync(SchoolSearchInputModel request, CancellationToken cancelToken = default)
        {
            var searchResult = await DataSdk.SchoolSearches.SearchForSchoolsAsync(request, cancelToken);
            return Update(searchResult);
        }

        public async Task<PagingSchoolSearchResponse> ReexecuteSearchAsync(SchoolSearchCriteriaModel request, bool includeSearchArea = false, CancellationToken cancelToken = default)
        {
            // request.SearchCriteriaId must be set, since its Value is read.
            var result = await DataSdk.SchoolSearches.ReExecuteSearchForSchoolsAsync(request.SearchCriteriaId.Value, request, false, includeSearchArea, cancelToken);
            return Update(result);
        }

        public PagingSchoolSearchResponse Update(SchoolSearchesViewModel result)
        {
            var response = new PagingSchoolSearchResponse(new SchoolSearchResponseView(result));
            Update(response);

            return response;
        }

        public void Update(PagingSchoolSearchResponse response)
        {
            // SearchResponse keeps the same object and receives the new content, while
            // FilterSortingBundle is replaced by whatever UpdateFromSearchResponse returns.
            SearchResponse.CopyResponse(response);
            FilterSortingBundle = SearchFilterSortingBundle.UpdateFromSearchResponse(FilterSortingBundle, response);
        }
    }
}
