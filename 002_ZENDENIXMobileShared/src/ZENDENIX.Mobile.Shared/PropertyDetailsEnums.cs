/*
 * Enums behind the property details screens: child and group view kinds, photo pager modes, sale
 * record sources and the list of sections. ChildViewType and Section are numbered implicitly, so
 * their values follow declaration order. PhotoPagerDisplay and SalesTransactionsDataSourceType
 * start at 1 and have no member for 0.
 */
using System;
using System.Collections.Generic;

namespace ZENDENIX.Mobile.Shared
{
    public static class PropertyDetailsEnums
    {
        /// <summary>
        /// Values run from Description at 0 to ConfidentialFieldRightAligned at 17; the blank lines
        /// group members without changing the numbers.
        /// </summary>
        public enum ChildViewType
        {
            Description,
            KeyValuePair,
            PriceChange,
            BasicFacts,

            LocationDetails,
            LocationDetailsMap,

            ImageGallery,
            HomeFacts,
            PriorSalesTransactions,
            EstimatedHomeValues,
            ListingDetails,
            Progress,

            Schools,
            SchoolsActions,

            PagerRow,

            ConfidentialListingData,
            ConfidentialFieldConcatenated,
            ConfidentialFieldRightAligned
        }

        public enum GroupViewType
        {
            SimpleExpandableListItem1
        }

        public enum PhotoPagerDisplay
        {
            Single = 1,
            FourWay = 2,
            Hidden = 3,
            FullScreen = 4
        }

        public enum SalesTransactionsDataSourceType
        {
            PublicRecord = 1,
            MlsRecord = 2
        }

        /// <summary>
        /// Values run from PhotoGallery at 0 to BuildingDetails at 28, with MyNotes at 26, so
        /// inserting a member shifts every number after it.
        /// </summary>
        public enum Section
        {
            PhotoGallery,
            BasicPropertyFacts,
            OpenHouseDetails,
            ListingDetails,
            ConfidentialListingData,
            Description,
            Suites,
            Units,
            LocationDetails,
            HomeownerFacts,
            HomeFacts,
            LeaseDetails,
            HomeownerAssociationInfo,
            EstimatedHomeValues,
            PriceChangeHistory,
            PriorSalesTransactions,
            Schools,
            AarpLivabilityIndex,
            RoomDetails,
            DistressedInfo,
            InteriorFeatures,
            ExteriorFeatures,
            LegalDescription,
            MortgageRecords,
            TaxInfo,
            TradeAreaComparison,

            MyNotes,
            MyReports,
            BuildingDetails
        }

    }
}
