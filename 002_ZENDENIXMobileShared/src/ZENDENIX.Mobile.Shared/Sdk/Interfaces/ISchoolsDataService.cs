/*
 * Declares school lookups by coordinates, by property and by place id.
 */
namespace ZENDENIX.Mobile.Shared.Sdk
{
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;
    public interface ISchoolsDataService
    {
        /// <summary>
        /// schoolCountLimit defaults to 100, so a caller wanting a different count must pass it.
        /// </summary>
        System.Threading.Tasks.Task<System.Collections.Generic.List<ZENDENIX.Mobile.Shared.Sdk.NearbySchoolViewModel>> GetNearbySchoolsAsync(decimal latitude, decimal longitude, int schoolCountLimit = 100, System.Threading.CancellationToken cancellationToken = default);
        /// <summary>
        /// Property id, org id and listing id are all required, the same trio that LogPropertyAsync
        /// takes.
        /// </summary>
        System.Threading.Tasks.Task<ZENDENIX.Mobile.Shared.Sdk.PropertySchoolsViewModel> GetPropertySchoolsAsync(int propertyId, string orgId, string listingId, System.Threading.CancellationToken cancellationToken = default);
        /// <summary>
        /// Takes an int place id, not coordinates.
        /// </summary>
        System.Threading.Tasks.Task<System.Collections.Generic.List<ZENDENIX.Mobile.Shared.Sdk.SchoolDistrictViewModel>> GetSchoolDistrictsAsync(int placeId, System.Threading.CancellationToken cancellationToken = default);
    }
}
