/*
 * Declares school search: a new search from an input model, a rerun of a stored search by criteria
 * id with a criteria model, and standardization of a free-text query near a latitude and
 * longitude.
 */
namespace ZENDENIX.Mobile.Shared.Sdk
{
    using System.Threading;
    using System.Threading.Tasks;
    public interface ISchoolSearchesDataService
    {
        /// <summary>
        /// resetFilters and includeSearchArea both default to false, so either has to be set
        /// explicitly to turn it on.
        /// </summary>
        System.Threading.Tasks.Task<ZENDENIX.Mobile.Shared.Sdk.SchoolSearchesViewModel> ReExecuteSearchForSchoolsAsync(long searchCriteriaId, ZENDENIX.Mobile.Shared.Sdk.SchoolSearchCriteriaModel request, bool resetFilters = false, bool includeSearchArea = false, System.Threading.CancellationToken cancellationToken = default);
        System.Threading.Tasks.Task<ZENDENIX.Mobile.Shared.Sdk.SchoolSearchesViewModel> SearchForSchoolsAsync(ZENDENIX.Mobile.Shared.Sdk.SchoolSearchInputModel request, System.Threading.CancellationToken cancellationToken = default);
        System.Threading.Tasks.Task<ZENDENIX.Mobile.Shared.Sdk.AddressStandardizationViewModel> StandardizeUserQueryForSchoolsAsync(string userQuery, decimal userLatitude, decimal userLongitude, System.Threading.CancellationToken cancellationToken = default);
    }
}
