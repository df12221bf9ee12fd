/*
 * Asynchronous contract for per-property data keyed by an integer property id. It builds showing
 * and valuation URLs, reads details, facts, photos, agents and valuations, and saves facts,
 * photos, valuations and per-mode status duration settings. It also lists, reads, inserts and
 * updates buyer tours, which have their own integer ids. Six methods take orgId and listingId as
 * optional strings that default to null. Every method accepts a cancellation token that defaults
 * to none.
 */
using ZENDENIX.Mobile.Shared.Sdk;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace ZENDENIX.Mobile.Shared.Sdk
{
    public interface IPropertiesDataService
    {
        Task<string> BuildShowingTimeUrlAsync(int propertyId, string orgId = null, string listingId = null, CancellationToken cancellationToken = default(CancellationToken));
        Task<string> BuildValuateUrlAsync(int propertyId, string orgId = null, string listingId = null, PropertyMode propertyMode = PropertyMode.Residential, long? searchCriteriaId = null, CancellationToken cancellationToken = default(CancellationToken));
        Task<BuyerTourModel> GetBuyerTourAsync(int buyerTourId, CancellationToken cancellationToken = default(CancellationToken));
        Task<List<BuyerTourModel>> GetBuyerToursAsync(CancellationToken cancellationToken = default(CancellationToken));
        Task<List<ListingAgentViewModel>> GetListingAgentsAsync(int propertyId, string orgId = null, string listingId = null, CancellationToken cancellationToken = default(CancellationToken));
        /// <summary>
        /// Unlike the methods with optional ids, this one requires both the property id and the
        /// listing id, and it returns the matching org id.
        /// </summary>
        Task<OrgIdViewModel> GetOrgIdFromListingIdAsync(int propertyId, string listingId, CancellationToken cancellationToken = default(CancellationToken));
        /// <summary>
        /// Here orgId, listingId, the mode and the lot-size flag have no defaults, so every caller
        /// passes them explicitly.
        /// </summary>
        Task<List<HomeFactViewModel>> GetPropertyFactsAsync(int propertyId, string orgId, string listingId, PropertyMode propertyMode, bool isLotSizeConversionDisabled, CancellationToken cancellationToken = default(CancellationToken));
        Task<PropertyFullDetailsViewModel> GetPropertyFullDetailsAsync(int propertyId, string orgId = null, string listingId = null, PropertyMode propertyMode = PropertyMode.Residential, CancellationToken cancellationToken = default(CancellationToken));
        Task<PropertyHeaderDetailsViewModel> GetPropertyHeaderDetailsAsync(int propertyId, string orgId = null, string listingId = null, PropertyMode propertyMode = PropertyMode.Residential, CancellationToken cancellationToken = default(CancellationToken));
        Task<List<string>> GetPropertyPhotosAsync(int propertyId, string orgId = null, string listingId = null, CancellationToken cancellationToken = default(CancellationToken));
        Task<PropertyAnalysisValuationViewModel> GetPropertyValuationAsync(int propertyId, PropertyMode propertyMode = Sdk.PropertyMode.Residential, CancellationToken cancellationToken = default(CancellationToken));
        Task<PropertyStatusDurationSettingsViewModel> GetUserPropertyStatusDurationSettingsAsync(PropertyMode propertyMode, CancellationToken cancellationToken = default(CancellationToken));
        Task<BuyerTourIdViewModel> InsertBuyerTourAsync(BuyerTourModel buyerTour, CancellationToken cancellationToken = default(CancellationToken));
        /// <summary>
        /// The result has the same type as GetPropertyValuationAsync, so callers get the
        /// recalculated valuation from the save call itself.
        /// </summary>
        Task<PropertyAnalysisValuationViewModel> SavePropertyAnalysisPartialCompsAndCalculateValuationAsync(int propertyId, PropertyAnalysisCompsInputModel request, CancellationToken cancellationToken = default(CancellationToken));
        Task SavePropertyHomeFactsAsync(int propertyId, HomeFactsInputModel request, PropertyMode propertyMode = Sdk.PropertyMode.Residential, CancellationToken cancellationToken = default(CancellationToken));
        /// <summary>
        /// The note id is nullable, so a photo can be saved without one.
        /// </summary>
        Task SavePropertyPhotoAsync(int propertyId, PropertyPhotoType propertyPhotoType, int? noteId, CancellationToken cancellationToken = default(CancellationToken));
        Task SavePropertyValuationAsync(int propertyId, PropertyValuationRequestInputModel request, CancellationToken cancellationToken = default(CancellationToken));
        /// <summary>
        /// The three durations are nullable and default to -1 rather than null. A caller can
        /// therefore pass null, -1 or a day count, and each of these is a distinct value.
        /// </summary>
        Task SaveUserPropertyStatusDurationSettingsAsync(PropertyMode propertyMode, int? recentlyClosedWithinDays = -1, int? activeNewWithinDurationInDays = -1, int? noLongerOffMarketListingOrSaleAfterDays = -1, CancellationToken cancellationToken = default(CancellationToken));
        /// <summary>
        /// The tour id is passed separately from the model. Insert and update both return a
        /// BuyerTourIdViewModel.
        /// </summary>
        Task<BuyerTourIdViewModel> UpdateBuyerTourAsync(int buyerTourId, BuyerTourModel buyerTour, CancellationToken cancellationToken = default(CancellationToken));
    }
}
