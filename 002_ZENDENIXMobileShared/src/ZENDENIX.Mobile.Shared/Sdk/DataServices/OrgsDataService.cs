/*
 * Looks up organizations and checks an agent's ids against an organization through three GET
 * endpoints. Each method builds its url, using the Sdk UriBuilder where there is a query, and
 * takes the expiration from the method's cache policy. It then sends the request through
 * BaseDataService and afterward removes the keys that policy invalidates. Cache keys are the
 * method name plus the arguments that went into the url.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Web;

namespace ZENDENIX.Mobile.Shared.Sdk
{
    public class OrgsDataService : BaseDataService, IOrgsDataService
    {
        /// <summary>
        /// GET /orgs/lookups?statePlaceId=
        /// </summary>
        public async Task<List<OrgLookupViewModel>> GetOrgLookupsAsync(int statePlaceId, CancellationToken cancellationToken = default)
        {
            var urlBuilder_ = new UriBuilder("/orgs/lookups");

            var query = HttpUtility.ParseQueryString(urlBuilder_.Query);
            // The id goes out as a plain integer, so 12 becomes statePlaceId=12, and the key uses
            // the same id.
            query["statePlaceId"] = string.Format("{0}", statePlaceId);

            urlBuilder_.Query = query.ToString();

            var cachePolicy = CacheService.GetMethodCachePolicy(nameof(OrgsDataService), nameof(GetOrgLookupsAsync));

            List<OrgLookupViewModel> result = default;
            result = await GetAsync<List<OrgLookupViewModel>>(new QueryRequest
            {
                Method = nameof(GetOrgLookupsAsync),
                Url = urlBuilder_.Uri.PathAndQuery,
                CacheKey = CacheService.GetKey(nameof(GetOrgLookupsAsync), new object[]
                    {
                        statePlaceId
                    }),
                CacheExpiration = cachePolicy.ExpirationTimeSpan,
                CancellationToken = cancellationToken,
                UseRealtorAssistantsAccessToken = false
            }, true);

            CacheService.Remove(cachePolicy.InvalidatesKeys, true);

            return result;
        }

        /// <summary>
        /// GET /orgs/lookups/states
        /// </summary>
        public async Task<List<LookupViewModelOfNullableInt32>> GetOrgStateLookupsAsync(CancellationToken cancellationToken = default)
        {
            var cachePolicy = CacheService.GetMethodCachePolicy(nameof(OrgsDataService), nameof(GetOrgStateLookupsAsync));

            List<LookupViewModelOfNullableInt32> result = default;
            // There are no parameters, so the key has only the method name and an empty array. How
            // long the entry lives is set by the policy's expiration.
            result = await GetAsync<List<LookupViewModelOfNullableInt32>>(new QueryRequest
            {
                Method = nameof(GetOrgStateLookupsAsync),
                Url = "/orgs/lookups/states",
                CacheKey = CacheService.GetKey(nameof(GetOrgStateLookupsAsync), Array.Empty<object>()),
                CacheExpiration = cachePolicy.ExpirationTimeSpan,
                CancellationToken = cancellationToken,
                UseRealtorAssistantsAccessToken = false
            }, true);

            CacheService.Remove(cachePolicy.InvalidatesKeys, true);

            return result;
        }

        /// <summary>
        /// GET /orgs/{orgId}/agents/valid?agentId=&amp;nrdsId=&amp;nrdsLastName=
        /// </summary>
        public async Task<bool> IsAgentIdValidAsync(string orgId, string agentId, int nrdsId, string nrdsLastName, CancellationToken cancellationToken = default)
        {
            // EscapeDataString turns reserved characters such as '/', '?' and spaces into
            // %-escapes. An orgId therefore stays one path segment and cannot start a query that
            // UriBuilder would split off. A null orgId leaves the segment empty, giving
            // /orgs//agents/valid.
            var urlBuilder_ = new UriBuilder(string.Format("/orgs/{0}/agents/valid", Uri.EscapeDataString(orgId ?? "")));

            var query = HttpUtility.ParseQueryString(urlBuilder_.Query);
            // Null strings go out as empty values, so all three parameters are always present in
            // the query. nrdsId is always sent, even when it is 0.
            query["agentId"] = agentId ?? "";
            query["nrdsId"] = string.Format("{0}", nrdsId);
            query["nrdsLastName"] = nrdsLastName ?? "";

            urlBuilder_.Query = query.ToString();

            var cachePolicy = CacheService.GetMethodCachePolicy(nameof(OrgsDataService), nameof(IsAgentIdValidAsync));

            bool result = default;
            // The answer is read as a bool. The cache key lists orgId, agentId and nrdsLastName as
            // passed, not in their escaped or emptied forms.
            result = await GetAsync<bool>(new QueryRequest
            {
                Method = nameof(IsAgentIdValidAsync),
                Url = urlBuilder_.Uri.PathAndQuery,
                CacheKey = CacheService.GetKey(nameof(IsAgentIdValidAsync), new object[]
                    {
                        orgId,
                        agentId,
                        nrdsId,
                        nrdsLastName
                    }),
                CacheExpiration = cachePolicy.ExpirationTimeSpan,
                CancellationToken = cancellationToken,
                UseRealtorAssistantsAccessToken = false
            }, true);

            CacheService.Remove(cachePolicy.InvalidatesKeys, true);

            return result;
        }
    }
}
