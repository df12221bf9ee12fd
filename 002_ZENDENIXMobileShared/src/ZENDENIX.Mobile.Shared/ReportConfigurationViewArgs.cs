/*
 * Carries the inputs for building a report configuration: property, listing and place identifiers,
 * the report type, the property mode, and three flags asking for extra options to be inserted.
 */
using ZENDENIX.Mobile.Shared.Sdk;

namespace ZENDENIX.Mobile.Shared
{
    public class ReportConfigurationViewArgs
    {
        public int? PropertyId { get; set; }

        public string OrgId { get; set; }

        public string ListingId { get; set; }

        public int? PlaceId { get; set; }

        public ReportType ReportType { get; set; }

        /// <summary>
        /// The constructor never sets this, so it stays Residential unless it is assigned
        /// afterwards.
        /// </summary>
        public PropertyMode PropertyMode { get; set; } = PropertyMode.Residential;

        /// <summary>
        /// Worked out from PropertyMode on every read rather than stored.
        /// </summary>
        public ReportMode ReportMode => PropertyMode.ToReportMode();

        public bool InsertMyMobileNotesOption { get; set; }
        public bool InsertAllReportSectionsOption { get; set; }
        public bool InsertAllCoverPageElementsOption { get; set; }

        public ReportConfigurationViewArgs()
        {
        }

        public ReportConfigurationViewArgs(
            int? propertyId,
            string orgId,
            string listingId,
            int? placeId,
            ReportType reportType,
            bool insertMyMobileNotesOption,
            bool insertAllReportSectionsOption,
            bool insertAllCoverPageElementsOption
          )
        {
            PropertyId = propertyId;
            OrgId = orgId;
            ListingId = listingId;
            PlaceId = placeId;
            ReportType = reportType;
            InsertMyMobileNotesOption = insertMyMobileNotesOption;
            InsertAllReportSectionsOption = insertAllReportSectionsOption;
            InsertAllCoverPageElementsOption = insertAllCoverPageElementsOption;
        }
    }
}
