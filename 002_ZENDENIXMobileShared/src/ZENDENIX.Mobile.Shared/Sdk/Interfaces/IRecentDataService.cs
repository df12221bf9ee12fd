/*
 * Declares calls that read back recent properties and searches, and calls that log a property or a
 * search, either by a location model or by a latitude, longitude and radius. The two
 * search-logging calls return a long, and both accept an optional, nullable search criteria id.
 */
namespace ZENDENIX.Mobile.Shared.Sdk
{
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;
    public interface IRecentDataService
    {
        /// <summary>
        /// Page size comes before page index here, with defaults of 10 and 0, so a call with no
        /// arguments asks for the first page of ten.
        /// </summary>
        System.Threading.Tasks.Task<ZENDENIX.Mobile.Shared.Sdk.RecentPropertiesViewModel> GetPropertiesAsync(int pageSize = 10, int pageIndex = 0, ZENDENIX.Mobile.Shared.Sdk.PropertyMode propertyMode = ZENDENIX.Mobile.Shared.Sdk.PropertyMode.Residential, System.Threading.CancellationToken cancellationToken = default);
        /// <summary>
        /// count defaults to 10, and searchType is nullable and defaults to null, so the search
        /// type can be left out.
        /// </summary>
        System.Threading.Tasks.Task<System.Collections.Generic.List<ZENDENIX.Mobile.Shared.Sdk.RecentSearchViewModel>> GetSearchesAsync(int count = 10, ZENDENIX.Mobile.Shared.Sdk.PropertyMode propertyMode = ZENDENIX.Mobile.Shared.Sdk.PropertyMode.Residential, System.Nullable<ZENDENIX.Mobile.Shared.Sdk.SearchType> searchType = default, System.Threading.CancellationToken cancellationToken = default);
        /// <summary>
        /// Unlike most members here, propertyMode has no default and comes first, ahead of a device
        /// mode; property id, org id and listing id are passed together as three separate
        /// arguments.
        /// </summary>
        System.Threading.Tasks.Task LogPropertyAsync(ZENDENIX.Mobile.Shared.Sdk.PropertyMode propertyMode, ZENDENIX.Mobile.Shared.Sdk.DeviceMode deviceMode, int propertyId, string orgId, string listingId, string description, System.Threading.CancellationToken cancellationToken = default);
        System.Threading.Tasks.Task LogPropertyByLocationAsync(ZENDENIX.Mobile.Shared.Sdk.LocationModel location, System.Threading.CancellationToken cancellationToken = default);
        System.Threading.Tasks.Task<long> LogSearchByLocationAsync(ZENDENIX.Mobile.Shared.Sdk.PropertyMode propertyMode, ZENDENIX.Mobile.Shared.Sdk.SearchType searchType, ZENDENIX.Mobile.Shared.Sdk.LocationModel location, System.Nullable<long> searchCriteriaId = default, System.Threading.CancellationToken cancellationToken = default);
        /// <summary>
        /// Coordinates and radius are decimals, so a caller holding double values must cast them
        /// explicitly before calling.
        /// </summary>
        System.Threading.Tasks.Task<long> LogSearchByRadiusAsync(ZENDENIX.Mobile.Shared.Sdk.PropertyMode propertyMode, ZENDENIX.Mobile.Shared.Sdk.SearchType searchType, decimal userLatitude, decimal userLongitude, decimal radiusInMiles, string userQuery, System.Nullable<long> searchCriteriaId = default, System.Threading.CancellationToken cancellationToken = default);
    }
}
