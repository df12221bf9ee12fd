/*
 * Wraps the server's report endpoints. It offers six reads (a property's reports, a paged recent
 * list, a single report, its status, the report types, and the parts and parameter choices used to
 * build a request), a GET that standardizes a typed address near a location, a POST that requests
 * a report and a PUT that reruns one. Each method builds a path, sometimes with an ID in it, and
 * fills a query collection. It then looks up a cache policy by the literal "ReportsDataService"
 * and its own name, and hands a QueryRequest to the inherited GetAsync, PostAsync or PutAsync with
 * a key derived from the method name and arguments. Afterwards it removes the keys the policy
 * marks as invalidated. The class keeps no state of its own beyond what CacheService holds, and it
 * imposes no order of calls.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using ZENDENIX.Mobile.Shared.Sdk;

namespace ZENDENIX.Mobile.Shared.Sdk
{
    public  class ReportsDataService : BaseDataService, IReportsDataService
    {
        /// <summary>
        /// GET /reports/myReportsByProperty/{propertyId}
        /// </summary>
        public  async Task<List<ReportViewModel>> GetMyReportsByPropertyAsync(
            int propertyId,
            ReportMode reportMode = ReportMode.Residential,
            CancellationToken cancellationToken = default)
        {
            // propertyId is interpolated into the path itself, not the query; reportMode is the
            // only query parameter.
            var url = new UriBuilder($"/reports/myReportsByProperty/{propertyId}");
            var query = HttpUtility.ParseQueryString(url.Query);
            // reportMode is sent as its underlying integer, so its members' numeric values are
            // what the server sees.
            query["reportMode"] = $"{((int)reportMode)}";

            url.Query = query.ToString();

            // This is a GET method, so we're going to grab a cached response, if any exist.
            var cachePolicy = CacheService.GetMethodCachePolicy("ReportsDataService", nameof(GetMyReportsByPropertyAsync));
            
            var response = await GetAsync<List<ReportViewModel>>(new QueryRequest 
            { 
                Method = nameof(GetMyReportsByPropertyAsync),
                Url = url.Uri.PathAndQuery,
                CacheKey = CacheService.GetKey(nameof(GetMyReportsByPropertyAsync), propertyId, reportMode), 
                CacheExpiration = cachePolicy.ExpirationTimeSpan,
                CancellationToken = cancellationToken,
                UseRealtorAssistantsAccessToken = false
            },
            useCache: true);

            // Removal follows the completed request. If GetAsync throws, it never runs.
            CacheService.Remove(cachePolicy.InvalidatesKeys, true);
            return response;
        }

        /// <summary>
        /// GET /reports/recent
        /// </summary>
        public  async Task<RecentReportsViewModel> GetRecentReportsAsync(
            int pageSize = 10,
            int pageIndex = 0,
            ReportMode reportMode = ReportMode.Residential,
            CancellationToken cancellationToken = default)
        {
            var url = new UriBuilder("/reports/recent");
            var query = HttpUtility.ParseQueryString(url.Query);
            query["pageSize"] = $"{pageSize}";
            query["pageIndex"] = $"{pageIndex}";
            // pageSize, pageIndex and reportMode all reach both the URL and the key, so each page
            // of each mode is cached under its own key.
            query["reportMode"] = $"{((int)reportMode)}";

            url.Query = query.ToString();

            // This is a GET method, so we're going to grab a cached response, if any exist.
            var cachePolicy = CacheService.GetMethodCachePolicy("ReportsDataService", nameof(GetRecentReportsAsync));
            
            var response = await GetAsync<RecentReportsViewModel>(new QueryRequest 
            { 
                Method = nameof(GetRecentReportsAsync),
                Url = url.Uri.PathAndQuery,
                CacheKey = CacheService.GetKey(nameof(GetRecentReportsAsync), pageSize, pageIndex, reportMode), 
                CacheExpiration = cachePolicy.ExpirationTimeSpan,
                CancellationToken = cancellationToken,
                UseRealtorAssistantsAccessToken = false
            },
            useCache: true);

            CacheService.Remove(cachePolicy.InvalidatesKeys, true);
            return response;
        }

        /// <summary>
        /// GET /reports/{reportId}
        /// </summary>
        public  async Task<ReportViewModel> GetReportAsync(
            long reportId,
            CancellationToken cancellationToken = default)
        {
            var url = new UriBuilder($"/reports/{reportId}");
            // The report ID sits in the path and nothing is added to the collection, so the query
            // stays empty and the URL sent is just /reports/{reportId}.
            var query = HttpUtility.ParseQueryString(url.Query);

            url.Query = query.ToString();

            // This is a GET method, so we're going to grab a cached response, if any exist.
            var cachePolicy = CacheService.GetMethodCachePolicy("ReportsDataService", nameof(GetReportAsync));
            
            var response = await GetAsync<ReportViewModel>(new QueryRequest 
            { 
                Method = nameof(GetReportAsync),
                Url = url.Uri.PathAndQuery,
                CacheKey = CacheService.GetKey(nameof(GetReportAsync), reportId), 
                CacheExpiration = cachePolicy.ExpirationTimeSpan,
                CancellationToken = cancellationToken,
                UseRealtorAssistantsAccessToken = false
            },
            useCache: true);

            CacheService.Remove(cachePolicy.InvalidatesKeys, true);
            return response;
        }

        /// <summary>
        /// GET /reports/choices
        /// </summary>
        public  async Task<ReportMetadataViewModel> GetReportPartsAndParametersWithValuesAsync(
            ReportMode reportMode = ReportMode.Residential,
            ReportType? reportType = null,
            int? propertyId = null,
            string orgId = null,
            string listingId = null,
            long? propertiesSearchCriteriaId = null,
            long? searchAreaId = null,
            CancellationToken cancellationToken = default)
        {
            var url = new UriBuilder("/reports/choices");
            var query = HttpUtility.ParseQueryString(url.Query);
            // reportMode is always sent. Every other filter is appended only when supplied:
            // nullables are checked with HasValue and strings with a null check, so an
            // empty-string orgId is still sent as orgId= while a null one is left out. For
            // example, reportType null with propertyId 42 yields a query that holds reportMode and
            // propertyId=42 and has no reportType.
            query["reportMode"] = $"{((int)reportMode)}";
            if (reportType.HasValue) query["reportType"] = $"{((int)reportType)}";
            if (propertyId.HasValue) query["propertyId"] = $"{propertyId}";
            if (orgId != null) query["orgId"] = $"{orgId}";
            if (listingId != null) query["listingId"] = $"{listingId}";
            if (propertiesSearchCriteriaId.HasValue) query["propertiesSearchCriteriaId"] = $"{propertiesSearchCriteriaId}";
            if (searchAreaId.HasValue) query["searchAreaId"] = $"{searchAreaId}";

            url.Query = query.ToString();

            // This is a GET method, so we're going to grab a cached response, if any exist.
            var cachePolicy = CacheService.GetMethodCachePolicy("ReportsDataService", nameof(GetReportPartsAndParametersWithValuesAsync));
            
            var response = await GetAsync<ReportMetadataViewModel>(new QueryRequest 
            { 
                Method = nameof(GetReportPartsAndParametersWithValuesAsync),
                Url = url.Uri.PathAndQuery,
                CacheKey = CacheService.GetKey(nameof(GetReportPartsAndParametersWithValuesAsync), reportMode, reportType, propertyId, orgId, listingId, propertiesSearchCriteriaId, searchAreaId), 
                CacheExpiration = cachePolicy.ExpirationTimeSpan,
                CancellationToken = cancellationToken,
                UseRealtorAssistantsAccessToken = false
            },
            useCache: true);

            CacheService.Remove(cachePolicy.InvalidatesKeys, true);
            return response;
        }

        /// <summary>
        /// GET /reports/{reportId}/status
        /// </summary>
        public  async Task<ReportStatusViewModel> GetReportStatusAsync(
            long reportId,
            CancellationToken cancellationToken = default)
        {
            // Shares the reportId segment with GetReportAsync and adds /status. Because
            // nameof(GetReportStatusAsync) starts the key, a status entry and a report entry for
            // the same ID are kept apart.
            var url = new UriBuilder($"/reports/{reportId}/status");
            var query = HttpUtility.ParseQueryString(url.Query);

            url.Query = query.ToString();

            // This is a GET method, so we're going to grab a cached response, if any exist.
            var cachePolicy = CacheService.GetMethodCachePolicy("ReportsDataService", nameof(GetReportStatusAsync));
            
            var response = await GetAsync<ReportStatusViewModel>(new QueryRequest 
            { 
                Method = nameof(GetReportStatusAsync),
                Url = url.Uri.PathAndQuery,
                CacheKey = CacheService.GetKey(nameof(GetReportStatusAsync), reportId), 
                CacheExpiration = cachePolicy.ExpirationTimeSpan,
                CancellationToken = cancellationToken,
                UseRealtorAssistantsAccessToken = false
            },
            useCache: true);

            CacheService.Remove(cachePolicy.InvalidatesKeys, true);
            return response;
        }

        /// <summary>
        /// GET /reports/reportTypes
        /// </summary>
        public  async Task<List<ReportTypeViewModel>> GetReportTypesAsync(
            ReportMode reportMode = ReportMode.Residential,
            CancellationToken cancellationToken = default)
        {
            var url = new UriBuilder("/reports/reportTypes");
            var query = HttpUtility.ParseQueryString(url.Query);
            // reportMode is the only input, so at most one entry per mode is keyed here.
            query["reportMode"] = $"{((int)reportMode)}";

            url.Query = query.ToString();

            // This is a GET method, so we're going to grab a cached response, if any exist.
            var cachePolicy = CacheService.GetMethodCachePolicy("ReportsDataService", nameof(GetReportTypesAsync));
            
            var response = await GetAsync<List<ReportTypeViewModel>>(new QueryRequest 
            { 
                Method = nameof(GetReportTypesAsync),
                Url = url.Uri.PathAndQuery,
                CacheKey = CacheService.GetKey(nameof(GetReportTypesAsync), reportMode), 
                CacheExpiration = cachePolicy.ExpirationTimeSpan,
                CancellationToken = cancellationToken,
                UseRealtorAssistantsAccessToken = false
            },
            useCache: true);

            CacheService.Remove(cachePolicy.InvalidatesKeys, true);
            return response;
        }

        /// <summary>
        /// POST /reports/request
        /// </summary>
        public  async Task<ReportRequestViewModel> RequestReportAsync(
            ReportRequestInputModel request,
            CancellationToken cancellationToken = default)
        {
            var url = new UriBuilder("/reports/request");
            // No query parameters; the request model is sent whole as the body.
            var query = HttpUtility.ParseQueryString(url.Query);

            url.Query = query.ToString();

            // This is a POST operation, so we're going to check the cached invalidating keys.
            var cachePolicy = CacheService.GetMethodCachePolicy("ReportsDataService", nameof(RequestReportAsync));
            
            var response = await PostAsync<ReportRequestInputModel, ReportRequestViewModel>(new QueryRequest<ReportRequestInputModel>
            { 
                Method = nameof(RequestReportAsync),
                Body = request,
                Url = url.Uri.PathAndQuery,
                CacheKey = CacheService.GetKey(nameof(RequestReportAsync), request), 
                CacheExpiration = cachePolicy.ExpirationTimeSpan,
                CancellationToken = cancellationToken,
                UseRealtorAssistantsAccessToken = false
            },
            useCache: true);

            // Cached reads such as GetRecentReportsAsync's pages or GetMyReportsByPropertyAsync's
            // lists are cleared here only if this policy names their keys. Otherwise they can be
            // served from the cache without the new request until they expire.
            CacheService.Remove(cachePolicy.InvalidatesKeys, true);
            return response;
        }

        /// <summary>
        /// Sends PUT /reports/{reportId}/rerun with a null body through PutAsync and discards the
        /// response. It then removes the keys this method's policy names.
        /// </summary>
        public  async Task RerunPropertyReportTypesReportAsync(
            long reportId,
            CancellationToken cancellationToken = default)
        {
            var url = new UriBuilder($"/reports/{reportId}/rerun");
            var query = HttpUtility.ParseQueryString(url.Query);

            url.Query = query.ToString();

            // This is a PUT operation, so we're going to check the cached invalidating keys.
            var cachePolicy = CacheService.GetMethodCachePolicy("ReportsDataService", nameof(RerunPropertyReportTypesReportAsync));
            
            // PutAsync is given object for both body and response because nothing is sent and
            // nothing is returned to the caller.
            await PutAsync<object, object>(new QueryRequest<object>
            { 
                Method = nameof(RerunPropertyReportTypesReportAsync),
                Body = null,
                Url = url.Uri.PathAndQuery,
                CacheKey = CacheService.GetKey(nameof(RerunPropertyReportTypesReportAsync), reportId), 
                CacheExpiration = cachePolicy.ExpirationTimeSpan,
                CancellationToken = cancellationToken,
                UseRealtorAssistantsAccessToken = false
            },
            useCache: true);

            // If the policy lists keys for this report's status or details, removing them here
            // means a following GetReportStatusAsync or GetReportAsync is not answered from an
            // entry made before the rerun.
            CacheService.Remove(cachePolicy.InvalidatesKeys, true);
        }

        /// <summary>
        /// GET /reports/standardize
        /// </summary>
        public  async Task<PropertyAddressStandardizationResultModel> StandardizeUserQueryForReportsAsync(
            string userQuery,
            decimal userLatitude,
            decimal userLongitude,
            CancellationToken cancellationToken = default)
        {
            var url = new UriBuilder("/reports/standardize");
            var query = HttpUtility.ParseQueryString(url.Query);
            // userQuery is URL-encoded on serialization. A null becomes an empty userQuery= value
            // rather than being omitted.
            query["userQuery"] = $"{userQuery}";
            // Coordinates use InvariantCulture so the decimal point survives any device culture:
            // -73.98m is sent as -73.98.
            query["userLatitude"] = $"{userLatitude.ToString(CultureInfo.InvariantCulture)}";
            query["userLongitude"] = $"{userLongitude.ToString(CultureInfo.InvariantCulture)}";

            url.Query = query.ToString();

            // This is a GET method, so we're going to grab a cached response, if any exist.
            var cachePolicy = CacheService.GetMethodCachePolicy("ReportsDataService", nameof(StandardizeUserQueryForReportsAsync));
            
            var response = await GetAsync<PropertyAddressStandardizationResultModel>(new QueryRequest 
            { 
                Method = nameof(StandardizeUserQueryForReportsAsync),
                Url = url.Uri.PathAndQuery,
                CacheKey = CacheService.GetKey(nameof(StandardizeUserQueryForReportsAsync), userQuery, userLatitude, userLongitude), 
                CacheExpiration = cachePolicy.ExpirationTimeSpan,
                CancellationToken = cancellationToken,
                UseRealtorAssistantsAccessToken = false
            },
            useCache: true);

            CacheService.Remove(cachePolicy.InvalidatesKeys, true);
            return response;
        }
    }
}
