/*
 * Declares the asynchronous contract for property notes: deleting one, fetching one, listing those
 * of a property, paging recent notes across properties, and saving. A single note is addressed by
 * an int property id plus an int note id, and each member takes an optional cancellation token
 * that defaults to none.
 */
namespace ZENDENIX.Mobile.Shared.Sdk
{
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;
    public interface IPropertyNotesDataService
    {
        System.Threading.Tasks.Task<ZENDENIX.Mobile.Shared.QueryResponse> DeletePropertyNoteAsync(int propertyId, int noteId, System.Threading.CancellationToken cancellationToken = default);
        /// <summary>
        /// Returns the note as a raw byte array rather than a view model. Both photo size limits
        /// are nullable and default to null, so a caller may pass neither, one or both.
        /// </summary>
        System.Threading.Tasks.Task<byte[]> GetPropertyNoteAsync(int propertyId, int noteId, System.Nullable<int> maxPhotoWidth = default, System.Nullable<int> maxPhotoHeight = default, System.Threading.CancellationToken cancellationToken = default);
        System.Threading.Tasks.Task<System.Collections.Generic.List<ZENDENIX.Mobile.Shared.Sdk.PropertyNoteViewModel>> GetPropertyNotesAsync(int propertyId, ZENDENIX.Mobile.Shared.Sdk.PropertyMode propertyMode = ZENDENIX.Mobile.Shared.Sdk.PropertyMode.Residential, System.Threading.CancellationToken cancellationToken = default);
        /// <summary>
        /// Takes the page index before the page size, the reverse of the recent-properties and
        /// recent-reports calls, so positional arguments must follow this order here.
        /// </summary>
        System.Threading.Tasks.Task<ZENDENIX.Mobile.Shared.Sdk.PropertiesWithNotesViewModel> GetRecentPropertyNotesAsync(int pageIndex, int pageSize, ZENDENIX.Mobile.Shared.Sdk.PropertyMode propertyMode = ZENDENIX.Mobile.Shared.Sdk.PropertyMode.Residential, System.Threading.CancellationToken cancellationToken = default);
        /// <summary>
        /// Save and both list calls default the mode to Residential, while delete and single-note
        /// fetch take no mode at all.
        /// </summary>
        System.Threading.Tasks.Task<ZENDENIX.Mobile.Shared.Sdk.SavePropertyNoteViewModel> SavePropertyNoteAsync(int propertyId, ZENDENIX.Mobile.Shared.Sdk.PropertyNoteInputModel request, ZENDENIX.Mobile.Shared.Sdk.PropertyMode propertyMode = ZENDENIX.Mobile.Shared.Sdk.PropertyMode.Residential, System.Threading.CancellationToken cancellationToken = default);
    }
}
