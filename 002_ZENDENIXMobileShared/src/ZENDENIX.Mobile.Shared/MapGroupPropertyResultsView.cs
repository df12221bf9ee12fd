/*
 * Pages through a property list already held in memory. It fetches full results for the next slice
 * of keys and appends them to the loaded list. The constructor copies the subject property from
 * the first full-list entry onto every loaded item, copies per-item flags from the full list, and
 * sets paging to page 0 with 50 items per page. LoadNextPage advances the page index, requests the
 * next 50 keys from DataSdk, appends and re-copies the flags, and uses isLoading to turn away
 * overlapping calls.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using ZENDENIX.Mobile.Shared.Sdk;
using System.Threading.Tasks;
using System.Linq;

namespace ZENDENIX.Mobile.Shared
{
    public class MapGroupPropertyResultsView : IPagedSearchResults
    {
        #region Fields

        /// <summary>
        /// True only while LoadNextPage is awaiting a fetch; protected so derived types can read
        /// it.
        /// </summary>
        protected bool isLoading;

        #endregion

        #region Properties

        public PropertyMode PropertyMode { get; set; }

        #endregion

        #region Properties

        /// <summary>
        /// Both lists must be non-null, since Any and Count are called on them, and pagedProperties
        /// is treated as page 0 of allProperties.
        /// </summary>
        public MapGroupPropertyResultsView(
            PropertyMode propertyMode,
            List<PropertySearchResultView> allProperties,
            List<PropertySearchResultView> pagedProperties)
        {

            // Always set subject property in first item
            var subjectProperty = allProperties.Any() ? allProperties.First().SubjectProperty : null;
            if (subjectProperty != null)
            {
                pagedProperties.ForEach(p => { p.SubjectProperty = subjectProperty; });
            }

            AllProperties = allProperties;
            PagedProperties = pagedProperties;
            Populate();

            // Creates a paging model when none exists; Paging is virtual, so a derived type may
            // already supply one.
            if (Paging == null)
            {
                Paging = new PagingViewModel();
            }

            Paging.ItemsCount = allProperties.Count;
            Paging.CurrentPageSize = 50;
            // For example, 120 total with 50 loaded gives true.
            Paging.ShowNextPage = pagedProperties.Count < allProperties.Count;
            Paging.CurrentPageIndex = 0;

            this.PropertyMode = propertyMode;
        }

        // Assumes AllProperties and PagedProperties are set;
        private void Populate()
        {
            // With either list missing there is nothing to match, so the method does nothing.
            if (AllProperties == null || PagedProperties == null)
            {
                return;
            }

            // Always set subject property in first item
            var subjectProperty = AllProperties.Any() ? AllProperties.First().SubjectProperty : null;
            if (subjectProperty != null)
            {
                PagedProperties.ForEach(p => { p.SubjectProperty = subjectProperty; });
            }

            // These are assumed to be populated correctly in the AllResults
            foreach (var property in PagedProperties)
            {
                // Matches by PropertyId alone, and First throws if a loaded item has no entry in
                // AllProperties. With duplicate ids the first entry's flags are used.
                var match = AllProperties.First(p => p.PropertyId == property.PropertyId);
                property.IsCompAnalysis = match.IsCompAnalysis;
                property.IsBuyerTour = match.IsBuyerTour;
                property.IsSelectedForReport = match.IsSelectedForReport;
            }
        }

        /// <summary>
        /// Trace from index 0 with size 50: the pre-increment makes the index 1, Skip(50).Take(50)
        /// picks items 50 to 99, and their keys are sent. The index advances before the request is
        /// made.
        /// </summary>
        public async Task LoadNextPage(CancellationToken cancellationToken = default(CancellationToken))
        {
            // Returns a completed task without fetching, so a second tap during a load doesn't
            // request the same page twice.
            if (isLoading)
            {
                return;
            }

            isLoading = true;
            try
            {
            var response = await DataSdk.PropertySearches.GetSearchResultsByKeysAsync(
                AllProperties.Skip(++Paging.CurrentPageIndex * Paging.CurrentPageSize)
                             .Take(Paging.CurrentPageSize)
                             .Select(p => new PropertyKeyInputModel
                             {
                                 ZipPlaceId = p.ZipPlaceId,
                                 PropertyId = p.PropertyId,
                                 OrgId = p.OrgId,
                                 ListingId = p.ListingId
                             })
                             .ToList(),
                PropertyMode,
                cancellationToken);

            this.isLoading = false;

            // A null response leaves both lists and ShowNextPage as they were.
            if (response != null)
            {
                // New items arrive without the local flags, so Populate copies comp-analysis,
                // buyer-tour and report selection from AllProperties.
                PagedProperties.AddRange(response.Select(p => p.ToPropertySearchResultView()));
                Populate();

                // With 120 total, the second page gives 100 < 120, which is true, and the third
                // gives 120 < 120, which is false.
                Paging.ShowNextPage = PagedProperties.Count < AllProperties.Count;
            }
            }
            finally
            {
                // Clears the flag when the fetch throws or is cancelled, so later calls aren't
                // blocked.
                this.isLoading = false;
            }
        }

        /// <summary>
        /// This method is called after LoadNextPage is called, to allow the parent object
        /// to update any other references to the same object.
        /// </summary>
        /// <param name="response"></param>
        public void NextPageLoaded(IPagedSearchResults response)
        {
            // The response is cast to this type and is given this instance's AllProperties list
            // reference.
            if (response != null)
            {
                (response as MapGroupPropertyResultsView).AllProperties = AllProperties;
            }
        }

        /// <summary>
        /// ItemCount counts loaded items, while PagingItemCount gives the full total from Paging,
        /// or 0 when that is null.
        /// </summary>
        public int ItemCount => PagedProperties.Count;
        public int PagingItemCount => Paging.ItemsCount.GetValueOrDefault();

        public bool FullyLoaded
        {
            get
            {
                // When ShowNextPage has no value, page indices decide; otherwise ShowNextPage
                // does.
                if (Paging == null || !Paging.ShowNextPage.HasValue)
                {
                    return Paging.CurrentPageIndex >= Paging.LastPageIndex;
                }
                return !Paging.ShowNextPage.Value;
            }
        }

        public bool IsLoading => isLoading;

        public virtual PagingViewModel Paging { get; set; }

        public List<PropertySearchResultView> AllProperties { get; set; }

        public List<PropertySearchResultView> PagedProperties { get; set; }

        #endregion Properties
    }
}
