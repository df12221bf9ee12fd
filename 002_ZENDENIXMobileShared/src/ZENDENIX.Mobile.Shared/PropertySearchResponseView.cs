/*
 * Extends the search view model with the criteria that produced it and a list of result rows, and
 * loads more rows by running the search again for the next page. The constructor and CopyResponse
 * copy the response fields and fill Properties from an existing row list or by converting Results,
 * and they never leave it null. LoadNextPage builds next-page criteria from the current Paging and
 * searches through PropertySearchUtilities. It marks the new rows with the comp-analysis and
 * buyer-tour state of the existing ones, appends them, and takes the new Paging.
 */
using System.Collections.Generic;
using ZENDENIX.Mobile.Shared.Sdk;
using System.Threading.Tasks;
using System.Linq;
using System.Threading;

namespace ZENDENIX.Mobile.Shared
{
    public class PropertySearchResponseView : PropertySearchViewModel, IPagedSearchResults
    {
        #region Fields

        private bool isLoading;

        #endregion

        #region Properties

        public PropertySearchCriteriaModel Criteria { get; set; }

        public List<PropertySearchResultView> Properties { get; set; }

        #endregion

        #region Constructors

        public PropertySearchResponseView()
        {
        }

        /// <summary>
        /// Criteria is set first because CopyResponse for a base model leaves Criteria untouched.
        /// </summary>
        public PropertySearchResponseView(
            PropertySearchCriteriaModel criteria,
            PropertySearchViewModel model)
        {
            Criteria = criteria;
            CopyResponse(model);
        }
        #endregion

        #region Overrides

        /// <summary>
        /// Also copies Criteria; response must be non-null because response.Criteria is read
        /// directly.
        /// </summary>
        public void CopyResponse(PropertySearchResponseView response)
        {
            Criteria = response.Criteria;
            // The cast picks the private base-model overload; without it the call would resolve to
            // this method again and recurse.
            CopyResponse(response as PropertySearchViewModel);
        }

        private void CopyResponse(PropertySearchViewModel model)
        {
            if (model != null)
            {
                AreaName = model.AreaName;
                Paging = model.Paging;
                Results = model.Results;
                HasTooManyResults = model.HasTooManyResults;
                HasDefaultSort = model.HasDefaultSort;
                HasDefaultFilters = model.HasDefaultFilters;
                PerformanceMonitor = model.PerformanceMonitor;
                SqlStatements = model.SqlStatements;

                // Reuses the row list itself when one exists, which keeps flags already set on
                // those rows; otherwise each Result is converted.
                if (model is PropertySearchResponseView && (model as PropertySearchResponseView).Properties != null)
                {
                    Properties = (model as PropertySearchResponseView).Properties;
                }
                else if (model.Results != null)
                {
                    Properties = model.Results.Select(r => r.ToPropertySearchResultView()).ToList();
                }
            }

            // A null model or null Results yields an empty list, so counting and AddRange keep
            // working.
            if (Properties == null)
            {
                Properties = new List<PropertySearchResultView>();
            }
        }

        #endregion

        /// <summary>
        /// True only for saved-search criteria that also carry an id.
        /// </summary>
        public bool IsSaved
        {
            get
            {
                return Criteria != null &&
                       Criteria.CriteriaType == CriteriaType.SavedSearch &&
                       Criteria.SearchCriteriaId != null;
            }
        }

        public string ReportSearchAddress
        {
            get
            {
                // Stays empty when neither the area name nor the criteria text is set.
                var address = "";
                if (!string.IsNullOrEmpty(AreaName))
                {
                    address = AreaName;
                }
                // Non-empty criteria text replaces the area name.
                if (!string.IsNullOrEmpty(Criteria?.AsUnambiguousString))
                {
                    address = Criteria.AsUnambiguousString;
                }

                // "near" is only in the area name if its a near map search
                if (address.Contains("near"))
                {
                    // Keeps the text after the last "near", trimmed, so "Homes near Main St"
                    // becomes "Main St". The Contains check is case-sensitive.
                    address = address.Split(new string[] { "near" }, System.StringSplitOptions.None).Last().Trim();
                }
                return address;
            }
        }

        public async Task LoadNextPage(CancellationToken cancellationToken = default(CancellationToken))
        {
            if (isLoading)
            {
                return;
            }

            isLoading = true;
            // If any existing row is in comp analysis or a buyer tour, every new row gets that
            // same flag, so a session's mode carries over to later pages. This needs Properties,
            // Criteria and Paging to be non-null.
            var isCompAnalysis = Properties.Any(r => r.IsCompAnalysis);
            var isBuyerTour = Properties.Any(r => r.IsBuyerTour);
            var request = new PropertySearchRequestArgs
            {
                Criteria = Criteria.ForNextPageOfResults(Paging.ToPagingInputModel()),
            };
            PropertySearchResponseView response;
            try
            {
                response = await PropertySearchUtilities.SearchForPropertiesAsync(request, cancellationToken);
            }
            finally
            {
                // The flag is cleared even when the search throws; the exception still propagates
                // and no rows are added.
                this.isLoading = false;
            }

            if (response != null)
            {
                response.Properties.ForEach(p =>
                {
                    p.IsCompAnalysis = isCompAnalysis;
                    p.IsBuyerTour = isBuyerTour;
                });
                Properties.AddRange(response.Properties);
                // Replacing Paging with the server's value is what moves the next call on a page
                // and updates FullyLoaded.
                this.Paging = response.Paging;

                // Calls the virtual hook with this instance, so an override can pass the updated
                // rows on.
                NextPageLoaded(this);
            }
        }

        /// <summary>
        /// Points the given response at this instance's row list, so both share the same rows.
        /// </summary>
        public virtual void NextPageLoaded(IPagedSearchResults response)
        {
            if (response != null)
            {
                (response as PropertySearchResponseView).Properties = Properties;
            }
        }

        public int ItemCount => (Properties == null) ? 0 : Properties.Count;
        public int PagingItemCount => (Paging == null) ? 0 : Paging.ItemsCount.GetValueOrDefault();

        /// <summary>
        /// Missing Paging or rows count as fully loaded, so no load is tried. Otherwise
        /// ShowNextPage decides, and when it has no value, page indices do.
        /// </summary>
        public bool FullyLoaded
        {
            get
            {
                if (Paging == null)
                {
                    return true;
                }
                if (Properties == null)
                {
                    return true;
                }
                if (!Paging.ShowNextPage.HasValue)
                {
                    return Paging.CurrentPageIndex >= Paging.LastPageIndex;
                }
                return !Paging.ShowNextPage.Value;
            }
        }
    }
}
