/*
 * Builds the home screen's data for a point in three server calls: the places at the point,
 * property counts within a radius, then market indicators for the first of those places that has a
 * place id. The counts become one labelled indicator per search kind the server gave a value for.
 * InvalidateCache drops the cached results of the same three calls, so the next build fetches them
 * again.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using ZENDENIX.Mobile.Shared;
using ZENDENIX.Mobile.Shared.Sdk;
using static ZENDENIX.Mobile.Shared.AmbientEnums;

namespace ZENDENIX.Mobile.Droid
{
    /// <summary>
    /// Gathers the home screen's data: the places around a location, property counts within a radius and market indicators
    /// </summary>
    public static class AmbientUtilities
    {
        /// <summary>
        /// The five indicators requested for the market-data place.
        /// </summary>
        private static readonly List<IndicatorKey> MarketActivityIndicatorKeys = new List<IndicatorKey>
        {
            IndicatorKey.ListingListingsCountZendenix,
            IndicatorKey.ListingMedianListPriceZendenix,
            IndicatorKey.ListingMedianDaysInZendenixZendenix,
            IndicatorKey.ListingSaleSalesCountZendenix,
            IndicatorKey.ListingSaleMedianSalePriceZendenix
        };

        public static async Task<AmbientData> GetAmbientDataAsync(PropertyMode propertyMode, GeoPointModel location, decimal radiusInMiles, CancellationToken cancellationToken)
        {
            // Commercial mode uses the commercial duration settings, every other mode the
            // residential ones.
            var durations = propertyMode == PropertyMode.Commercial
                ? AuthContext.CommercialPropertyStatusDurationSettings
                : AuthContext.ResidentialPropertyStatusDurationSettings;
            // The user's own day counts win over the defaults; with no settings both stay null and
            // are passed on as null.
            var listedWithinDays = durations?.ActiveNewWithinDurationInDays ?? durations?.DefaultActiveNewWithinDurationInDays;
            var closedWithinDays = durations?.RecentlyClosedWithinDurationInDays ?? durations?.DefaultRecentlyClosedWithinDays;

            var locations = await DataSdk.Places.GetMarketDataLocationsAsync(location.Latitude, location.Longitude, cancellationToken);
            var counts = await DataSdk.Places.GetMarketDataCountsAsync(location.Latitude, location.Longitude, radiusInMiles,
                listedWithinDays, closedWithinDays, propertyMode, cancellationToken);

            // NearbyLocation is simply the first place returned, while market data needs a place
            // id, so MarketDataLocation may be a later place or null.
            var ambientData = new AmbientData
            {
                NearbyLocation = locations?.FirstOrDefault(),
                MarketDataLocation = locations?.FirstOrDefault(l => l.PlaceId.HasValue),
                Searches = ToSearchIndicators(counts)
            };

            // Without a place that has an id the third call is skipped; either way
            // MarketActivityIndicators ends up a list, empty rather than null.
            if (ambientData.MarketDataLocation != null)
            {
                var marketData = await DataSdk.Places.GetPlaceMarketDataAsync(ambientData.MarketDataLocation.PlaceId.Value,
                    MarketActivityIndicatorKeys, null, propertyMode, cancellationToken);
                ambientData.MarketActivityIndicators = marketData?.Indicators ?? new List<IndicatorViewModel>();
            }
            else
            {
                ambientData.MarketActivityIndicators = new List<IndicatorViewModel>();
            }

            return ambientData;
        }

        /// <summary>
        /// Makes the next request ask the server again
        /// </summary>
        public static void InvalidateCache()
        {
            var cacheService = ServiceLocator.Get<ICacheService>();
            if (cacheService == null)
            {
                return;
            }

            // Entries are removed under the names of the three Places calls used above.
            cacheService.Remove(nameof(IPlacesDataService.GetMarketDataLocationsAsync), true);
            cacheService.Remove(nameof(IPlacesDataService.GetMarketDataCountsAsync), true);
            cacheService.Remove(nameof(IPlacesDataService.GetPlaceMarketDataAsync), true);
        }

        private static List<AmbientSearchIndicator> ToSearchIndicators(AmbientSearchCountsViewModel counts)
        {
            var indicators = new List<AmbientSearchIndicator>();
            // No counts from the server give an empty list, not null.
            if (counts == null)
            {
                return indicators;
            }

            // Indicators keep this fixed order, and a kind whose count is null is left out, e.g.
            // ForSaleCount 12 and NewForSaleCount null give a "For Sale" 12 entry and no "New For
            // Sale" entry.
            Add(indicators, AmbientSearchIndicatorType.ForSale, "For Sale", counts.ForSaleCount);
            Add(indicators, AmbientSearchIndicatorType.NewForSale, "New For Sale", counts.NewForSaleCount);
            Add(indicators, AmbientSearchIndicatorType.ForLease, "For Lease", counts.ForLeaseCount);
            Add(indicators, AmbientSearchIndicatorType.NewForLease, "New For Lease", counts.NewForLeaseCount);
            Add(indicators, AmbientSearchIndicatorType.OpenHouse, "Open Houses", counts.OpenHouseCount);
            Add(indicators, AmbientSearchIndicatorType.RecentlyClosed, "Recently Closed", counts.RecentlyClosedCount);
            Add(indicators, AmbientSearchIndicatorType.Distressed, "Distressed", counts.DistressedCount);

            return indicators;
        }

        private static void Add(List<AmbientSearchIndicator> indicators, AmbientSearchIndicatorType type, string description, int? count)
        {
            // A count of 0 is still added; only a missing count is skipped.
            if (count.HasValue)
            {
                indicators.Add(new AmbientSearchIndicator { SearchId = type, Description = description, Count = count.Value });
            }
        }
    }
}
