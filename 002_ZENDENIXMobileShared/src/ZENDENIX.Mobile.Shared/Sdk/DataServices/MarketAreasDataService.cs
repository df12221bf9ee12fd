/*
 * Lists, saves and deletes the user's market areas over /marketAreas. Every method reads its cache
 * policy, sends the request through BaseDataService, then removes that policy's InvalidatesKeys.
 * Delete and save also finish by removing entries under the name GetMarketAreasAsync, the same
 * name that method passes to GetKey, so the list stored before the change is not kept.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace ZENDENIX.Mobile.Shared.Sdk
{
    public class MarketAreasDataService : BaseDataService, IMarketAreasDataService
    {
        /// <summary>
        /// DELETE /marketAreas/{id}
        /// </summary>
        public async Task DeleteMarketAreaAsync(int id, CancellationToken cancellationToken = default)
        {
            var cachePolicy = CacheService.GetMethodCachePolicy(nameof(MarketAreasDataService), nameof(DeleteMarketAreaAsync));

            // Carries a key built from the id, as a read does. Both removals below happen only
            // once this await completes, so a failed delete leaves the cached entries in place.
            await DeleteAsync(new QueryRequest
            {
                Method = nameof(DeleteMarketAreaAsync),
                Url = string.Format("/marketAreas/{0}", id),
                CacheKey = CacheService.GetKey(nameof(DeleteMarketAreaAsync), new object[]
                    {
                        id
                    }),
                CacheExpiration = cachePolicy.ExpirationTimeSpan,
                CancellationToken = cancellationToken,
                UseRealtorAssistantsAccessToken = false
            }, true);

            CacheService.Remove(cachePolicy.InvalidatesKeys, true);

            // The user's market areas have changed
            CacheService.Remove(nameof(GetMarketAreasAsync), true);
        }

        /// <summary>
        /// GET /marketAreas
        /// </summary>
        public async Task<List<MarketAreaModel>> GetMarketAreasAsync(CancellationToken cancellationToken = default)
        {
            var cachePolicy = CacheService.GetMethodCachePolicy(nameof(MarketAreasDataService), nameof(GetMarketAreasAsync));

            List<MarketAreaModel> result = default;
            // There are no arguments, so the key is built from the method name and an empty array.
            result = await GetAsync<List<MarketAreaModel>>(new QueryRequest
            {
                Method = nameof(GetMarketAreasAsync),
                Url = "/marketAreas",
                CacheKey = CacheService.GetKey(nameof(GetMarketAreasAsync), Array.Empty<object>()),
                CacheExpiration = cachePolicy.ExpirationTimeSpan,
                CancellationToken = cancellationToken,
                UseRealtorAssistantsAccessToken = false
            }, true);

            CacheService.Remove(cachePolicy.InvalidatesKeys, true);

            return result;
        }

        /// <summary>
        /// POST /marketAreas
        /// </summary>
        public async Task<MarketAreaModel> SaveMarketAreaAsync(MarketAreaModel input, CancellationToken cancellationToken = default)
        {
            var cachePolicy = CacheService.GetMethodCachePolicy(nameof(MarketAreasDataService), nameof(SaveMarketAreaAsync));

            // A save is never answered from the cache
            CacheService.Remove(nameof(SaveMarketAreaAsync), true);

            MarketAreaModel result = default;
            // The model is both the POST body and the key part. The result is the area object the
            // server answers with.
            result = await PostAsync<MarketAreaModel, MarketAreaModel>(new QueryRequest<MarketAreaModel>
            {
                Method = nameof(SaveMarketAreaAsync),
                Body = input,
                Url = "/marketAreas",
                CacheKey = CacheService.GetKey(nameof(SaveMarketAreaAsync), new object[]
                    {
                        input
                    }),
                CacheExpiration = cachePolicy.ExpirationTimeSpan,
                CancellationToken = cancellationToken,
                UseRealtorAssistantsAccessToken = false
            }, true);

            // Both removals follow the await, so if the post throws, the cached list is kept.
            CacheService.Remove(cachePolicy.InvalidatesKeys, true);

            // The user's market areas have changed
            CacheService.Remove(nameof(GetMarketAreasAsync), true);

            return result;
        }
    }
}
