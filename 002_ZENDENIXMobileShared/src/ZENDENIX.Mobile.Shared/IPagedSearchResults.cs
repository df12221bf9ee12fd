/*
 * Paged search results: LoadNextPage is asynchronous and cancellable, and NextPageLoaded takes
 * another page, alongside counts, a FullyLoaded flag and settable paging state.
 */
using ZENDENIX.Mobile.Shared.Sdk;
using System.Threading.Tasks;

namespace ZENDENIX.Mobile.Shared
{
    public interface IPagedSearchResults
    {
        Task LoadNextPage(System.Threading.CancellationToken cancellationToken = default);
        void NextPageLoaded(IPagedSearchResults response);
        int ItemCount { get; }
        int PagingItemCount { get; }
        bool FullyLoaded { get; }
        PagingViewModel Paging { get; set; }
    }
}
