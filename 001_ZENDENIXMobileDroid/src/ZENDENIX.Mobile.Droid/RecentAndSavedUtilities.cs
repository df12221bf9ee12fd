/*
 * Loads the recent or the saved properties and searches for one property mode, with both requests
 * running at once. Each item is wrapped in a combined view tagged as a property or a search. The
 * merged list is sorted with dated entries first, newest first, and undated entries last.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using ZENDENIX.Mobile.Shared;
using ZENDENIX.Mobile.Shared.Sdk;
using CombinedSearchResultType = ZENDENIX.Mobile.Shared.SearchEnums.CombinedSearchResultType;

namespace ZENDENIX.Mobile.Droid
{
    /// <summary>
    /// The user's recent and saved properties and searches, as one list each for the search screen.
    /// </summary>
    public static class RecentAndSavedUtilities
    {
        /// <summary>
        /// The properties viewed and the searches run lately, the latest first.
        /// </summary>
        public static async Task<List<CombinedSearchResultView>> GetRecentsAsync(PropertyMode propertyMode, int pageSize, int pageIndex, CancellationToken cancellationToken)
        {
            var propertiesTask = DataSdk.Recent.GetPropertiesAsync(pageSize, pageIndex, propertyMode, cancellationToken);
            var searchesTask = DataSdk.Recent.GetSearchesAsync(pageSize, propertyMode, null, cancellationToken);
            // If either request fails or is cancelled, the await throws and no list is returned.
            await Task.WhenAll(propertiesTask, searchesTask);

            var results = new List<CombinedSearchResultView>();
            // A null response, or one without a property list, counts as no properties rather than
            // as an error.
            results.AddRange((propertiesTask.Result?.Properties ?? new List<RecentPropertyDetailViewModel>())
                .Select(p => new CombinedSearchResultView { Type = CombinedSearchResultType.Property, RecentProperty = p }));
            results.AddRange((searchesTask.Result ?? new List<RecentSearchViewModel>())
                .Select(s => new CombinedSearchResultView { Type = CombinedSearchResultType.SearchCriteria, RecentSearch = s }));

            return LatestFirst(results);
        }

        /// <summary>
        /// The saved searches, the latest changed first, then the saved properties.
        /// </summary>
        public static async Task<List<CombinedSearchResultView>> GetSavedAsync(PropertyMode propertyMode, CancellationToken cancellationToken)
        {
            var propertiesTask = DataSdk.Saved.GetPropertiesAsync(propertyMode, cancellationToken);
            var searchesTask = DataSdk.Saved.GetSearchesAsync(propertyMode, cancellationToken);
            await Task.WhenAll(propertiesTask, searchesTask);

            var results = new List<CombinedSearchResultView>();
            // Searches are added before properties. OrderBy and ThenByDescending are stable sorts,
            // so among entries with equal dates, including all undated ones, saved searches stay
            // ahead of saved properties.
            results.AddRange((searchesTask.Result ?? new List<SavedPropertySearchDetailViewModel>())
                .Select(s => new CombinedSearchResultView { Type = CombinedSearchResultType.SearchCriteria, SavedSearch = s }));
            results.AddRange((propertiesTask.Result ?? new List<PropertySearchDetailViewModel>())
                .Select(p => new CombinedSearchResultView { Type = CombinedSearchResultType.Property, SavedProperty = p }));

            return LatestFirst(results);
        }

        private static List<CombinedSearchResultView> LatestFirst(List<CombinedSearchResultView> results)
        {
            // Entries with no DateLastUsed go after all dated ones; for example, days 3, none and
            // 5 come out as 5, 3, none.
            return results
                .OrderBy(r => r.DateLastUsed.HasValue ? 0 : 1)
                .ThenByDescending(r => r.DateLastUsed)
                .ToList();
        }
    }
}
