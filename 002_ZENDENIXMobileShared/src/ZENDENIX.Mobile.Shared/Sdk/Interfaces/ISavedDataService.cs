/*
 * Declares saving, listing and deleting of saved properties and saved searches. Properties are
 * keyed by an int id together with a property mode, while searches are keyed by a long criteria id
 * and take no mode on save or delete.
 */
namespace ZENDENIX.Mobile.Shared.Sdk
{
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;
    public interface ISavedDataService
    {
        System.Threading.Tasks.Task DeletePropertyAsync(int propertyId, ZENDENIX.Mobile.Shared.Sdk.PropertyMode propertyMode = ZENDENIX.Mobile.Shared.Sdk.PropertyMode.Residential, System.Threading.CancellationToken cancellationToken = default);
        System.Threading.Tasks.Task DeleteSearchAsync(long searchCriteriaId, System.Threading.CancellationToken cancellationToken = default);
        /// <summary>
        /// Mode is required here, though the saved-searches list defaults it to Residential.
        /// </summary>
        System.Threading.Tasks.Task<System.Collections.Generic.List<ZENDENIX.Mobile.Shared.Sdk.PropertySearchDetailViewModel>> GetPropertiesAsync(ZENDENIX.Mobile.Shared.Sdk.PropertyMode propertyMode, System.Threading.CancellationToken cancellationToken = default);
        System.Threading.Tasks.Task<System.Collections.Generic.List<ZENDENIX.Mobile.Shared.Sdk.SavedPropertySearchDetailViewModel>> GetSearchesAsync(ZENDENIX.Mobile.Shared.Sdk.PropertyMode propertyMode = ZENDENIX.Mobile.Shared.Sdk.PropertyMode.Residential, System.Threading.CancellationToken cancellationToken = default);
        /// <summary>
        /// Returns no result, so callers learn only whether the task completed or faulted.
        /// </summary>
        System.Threading.Tasks.Task SavePropertyAsync(int propertyId, string displayName, ZENDENIX.Mobile.Shared.Sdk.PropertyMode propertyMode = ZENDENIX.Mobile.Shared.Sdk.PropertyMode.Residential, System.Threading.CancellationToken cancellationToken = default);
        /// <summary>
        /// Returns a long. The original criteria id is nullable but has no default, so callers must
        /// pass it explicitly, even when it is null.
        /// </summary>
        System.Threading.Tasks.Task<long> SaveSearchAsync(long searchCriteriaId, System.Nullable<long> originalSearchCriteriaId, string displayName, System.Threading.CancellationToken cancellationToken = default);
    }
}
