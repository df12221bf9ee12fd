/*
 * Report status codes 1 through 15; there is no zero member, so a default-initialized value
 * matches none.
 */
namespace ZENDENIX.Mobile.Shared.Sdk
{
    public enum ReportStatus
    {
        Pending = 1,
        Queued = 2,
        Generating = 3,
        Generated = 4,
        Delivering = 5,
        Delivered = 6,
        /// <summary>
        /// The two error codes, 7 and 8, separate failures during generation from failures during
        /// delivery.
        /// </summary>
        ErrorOccurredWhileGenerating = 7,
        ErrorOccurredWhileDelivering = 8,
        ReportDocumentNoLongerExists = 9,
        Expired = 10,
        Emailed = 11,
        InProgress = 12,
        OverUsageLimitCompleted = 13,
        Canceled = 14,
        OverReportLimit = 15
    }
}
