/*
 * Header-level property details: remarks, tour link and suite text, sold price, and an estimate
 * with its date, year-month text, type, range bounds, confidence score and recent change figures,
 * all optional; ToString prints them on one line.
 */
using System;

namespace ZENDENIX.Mobile.Shared.Sdk
{
    public class PropertyHeaderDetailsViewModel
    {
        public string PublicRemarks { get; set; }

        public string VirtualTourLink { get; set; }

        public string SuiteUnit { get; set; }

        public System.Nullable<decimal> SoldPrice { get; set; }

        /// <summary>
        /// EstimatedValue is decimal while EstimatedRangeFrom and EstimatedRangeTo are int, so
        /// comparing them needs a conversion. No check here keeps the value between the bounds.
        /// </summary>
        public System.Nullable<decimal> EstimatedValue { get; set; }

        public System.Nullable<System.DateTime> EstimateDate { get; set; }

        /// <summary>
        /// Kept as text beside EstimateDate; nothing here derives one from the other.
        /// </summary>
        public string EstimateYearMonth { get; set; }

        public string EstimateType { get; set; }

        public System.Nullable<int> EstimatedRangeFrom { get; set; }

        public System.Nullable<int> EstimatedRangeTo { get; set; }

        public System.Nullable<int> EstimatedValueConfidenceScore { get; set; }

        public System.Nullable<int> Last1MonthChangeAmount { get; set; }

        public System.Nullable<decimal> Last12MonthChangePercent { get; set; }

        public override string ToString()
        {
            // Unset nullable values print as empty text. Dates and decimals are formatted with the
            // current culture, so the same object can print differently on different devices.
            return $"PropertyHeaderDetailsViewModel {{ PublicRemarks: {PublicRemarks}, VirtualTourLink: {VirtualTourLink}, SuiteUnit: {SuiteUnit}, " +
                   $"SoldPrice: {SoldPrice}, EstimatedValue: {EstimatedValue}, EstimateDate: {EstimateDate}, " +
                   $"EstimateYearMonth: {EstimateYearMonth}, EstimateType: {EstimateType}, EstimatedRangeFrom: {EstimatedRangeFrom}, " +
                   $"EstimatedRangeTo: {EstimatedRangeTo}, EstimatedValueConfidenceScore: {EstimatedValueConfidenceScore}, " +
                   $"Last1MonthChangeAmount: {Last1MonthChangeAmount}, Last12MonthChangePercent: {Last12MonthChangePercent} }}";
        }
    }
}
