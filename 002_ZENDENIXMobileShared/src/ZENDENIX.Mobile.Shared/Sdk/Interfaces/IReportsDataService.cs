/*
 * Declares the report operations: listing report types and their parts and parameters, requesting
 * a report, reading its status, fetching it, rerunning it, listing reports by property or by
 * recent page, and standardizing a free-text address. Report ids are longs while property ids are
 * ints, and several calls take a ReportMode defaulting to Residential instead of the PropertyMode
 * used by the other services.
 */
namespace ZENDENIX.Mobile.Shared.Sdk
{
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;
    public interface IReportsDataService
    {
        System.Threading.Tasks.Task<System.Collections.Generic.List<ZENDENIX.Mobile.Shared.Sdk.ReportViewModel>> GetMyReportsByPropertyAsync(int propertyId, ZENDENIX.Mobile.Shared.Sdk.ReportMode reportMode = ZENDENIX.Mobile.Shared.Sdk.ReportMode.Residential, System.Threading.CancellationToken cancellationToken = default);
        /// <summary>
        /// Page size comes before page index, defaulting to 10 and 0, matching the
        /// recent-properties call but not the recent-notes call.
        /// </summary>
        System.Threading.Tasks.Task<ZENDENIX.Mobile.Shared.Sdk.RecentReportsViewModel> GetRecentReportsAsync(int pageSize = 10, int pageIndex = 0, ZENDENIX.Mobile.Shared.Sdk.ReportMode reportMode = ZENDENIX.Mobile.Shared.Sdk.ReportMode.Residential, System.Threading.CancellationToken cancellationToken = default);
        System.Threading.Tasks.Task<ZENDENIX.Mobile.Shared.Sdk.ReportViewModel> GetReportAsync(long reportId, System.Threading.CancellationToken cancellationToken = default);
        /// <summary>
        /// Each filter is optional and null by default, so any subset of property id, org and
        /// listing ids, search criteria id and search area id can be supplied; the signature itself
        /// does not restrict which combinations are meaningful.
        /// </summary>
        System.Threading.Tasks.Task<ZENDENIX.Mobile.Shared.Sdk.ReportMetadataViewModel> GetReportPartsAndParametersWithValuesAsync(ZENDENIX.Mobile.Shared.Sdk.ReportMode reportMode = ZENDENIX.Mobile.Shared.Sdk.ReportMode.Residential, System.Nullable<ZENDENIX.Mobile.Shared.Sdk.ReportType> reportType = default, System.Nullable<int> propertyId = default, string orgId = null, string listingId = null, System.Nullable<long> propertiesSearchCriteriaId = default, System.Nullable<long> searchAreaId = default, System.Threading.CancellationToken cancellationToken = default);
        /// <summary>
        /// Takes the same long report id as GetReportAsync but returns only a status model.
        /// </summary>
        System.Threading.Tasks.Task<ZENDENIX.Mobile.Shared.Sdk.ReportStatusViewModel> GetReportStatusAsync(long reportId, System.Threading.CancellationToken cancellationToken = default);
        System.Threading.Tasks.Task<System.Collections.Generic.List<ZENDENIX.Mobile.Shared.Sdk.ReportTypeViewModel>> GetReportTypesAsync(ZENDENIX.Mobile.Shared.Sdk.ReportMode reportMode = ZENDENIX.Mobile.Shared.Sdk.ReportMode.Residential, System.Threading.CancellationToken cancellationToken = default);
        /// <summary>
        /// Takes only an input model and returns a request view model; it is the one report call
        /// that does not address an existing report by id.
        /// </summary>
        System.Threading.Tasks.Task<ZENDENIX.Mobile.Shared.Sdk.ReportRequestViewModel> RequestReportAsync(ZENDENIX.Mobile.Shared.Sdk.ReportRequestInputModel request, System.Threading.CancellationToken cancellationToken = default);
        /// <summary>
        /// Returns a bare Task with no result, so the outcome is not visible from this call itself.
        /// </summary>
        System.Threading.Tasks.Task RerunPropertyReportTypesReportAsync(long reportId, System.Threading.CancellationToken cancellationToken = default);
        /// <summary>
        /// Has the same user query, latitude and longitude shape as the school standardization call
        /// but returns a different result model.
        /// </summary>
        System.Threading.Tasks.Task<ZENDENIX.Mobile.Shared.Sdk.PropertyAddressStandardizationResultModel> StandardizeUserQueryForReportsAsync(string userQuery, decimal userLatitude, decimal userLongitude, System.Threading.CancellationToken cancellationToken = default);
    }
}
