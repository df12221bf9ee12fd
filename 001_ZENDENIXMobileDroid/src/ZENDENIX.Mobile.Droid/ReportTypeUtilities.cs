/*
 * Maps each report type to the title shown in report lists and to a short mark for its icon, and
 * words a sample's page count. Both switches list the same 22 types in the same order. A new type
 * therefore needs a case in each switch, or it falls to the generic defaults.
 */
using ZENDENIX.Mobile.Shared.Sdk;

namespace ZENDENIX.Mobile.Droid
{
    /// <summary>
    /// How the report types are named and marked in the report lists.
    /// </summary>
    public static class ReportTypeUtilities
    {
        /// <summary>
        /// A type without a case here shows as plain "Report", so the list always has a title to
        /// show.
        /// </summary>
        public static string GetReportDescription(ReportType reportType)
        {
            switch (reportType)
            {
                // The cases run in the same order as the icon switch below, so the two can be
                // checked side by side.
                case ReportType.ResidentialPropertyReport:
                    return "Property Report";
                case ReportType.ResidentialMarketActivityReport:
                    return "Market Activity Report";
                case ReportType.ResidentialSellersReport:
                    return "Seller's Report";
                case ReportType.ResidentialMiniPropertyReport:
                    return "Mini Property Report";
                case ReportType.ResidentialNeighborhoodReport:
                    return "Neighborhood Report";
                case ReportType.ResidentialSchoolReport:
                    return "School Report";
                case ReportType.ResidentialPropertyFlyer:
                    return "Property Flyer";
                // The titles have no mode marker, so the residential and commercial property
                // reports differ only by the word Commercial.
                case ReportType.CommercialPropertyReport:
                    return "Commercial Property Report";
                case ReportType.CommercialTradeAreaReport:
                    return "Trade Area Report";
                case ReportType.CommercialTradeAreaAnalysis:
                    return "Trade Area Analysis";
                case ReportType.CommercialBestBusinessesReport:
                    return "Best Businesses Report";
                case ReportType.ResidentialValuationWorkbookReport:
                    return "Valuation Workbook";
                case ReportType.ResidentialLocalEconomicAreaReport:
                    return "Local Economic Area Report";
                case ReportType.ResidentialFederalEconomicAreaReport:
                    return "Federal Economic Area Report";
                case ReportType.ResidentialCompanyReport:
                    return "Company Report";
                // The three market data reports differ only by whose data they cover: broker,
                // association or organization, marked Bd, Ad and Od.
                case ReportType.ResidentialBrokerDataToolsMarketDataReport:
                    return "Broker Market Data Report";
                case ReportType.ResidentialAssociationDataToolsMarketDataReport:
                    return "Association Market Data Report";
                case ReportType.ResidentialOrgDataToolsMarketDataReport:
                    return "Organization Market Data Report";
                case ReportType.ResidentialSellersProceedsReport:
                    return "Seller's Proceeds Report";
                case ReportType.CommercialTenantDataReport:
                    return "Tenant Data Report";
                case ReportType.ResidentialBuyerTourReport:
                    return "Buyer Tour";
                case ReportType.ResidentialHousingReport:
                    return "Housing Report";
                default:
                    return "Report";
            }
        }

        /// <summary>
        /// The short mark shown in a report's icon.
        /// </summary>
        public static string GetReportTypeIcon(ReportType reportType)
        {
            // Each of the 22 listed types has its own mark, a capital letter followed by a
            // lower-case one, mostly the title's initials; for example, the trade area report is
            // Ta and the trade area analysis is Tx.
            switch (reportType)
            {
                case ReportType.ResidentialPropertyReport:
                    return "Pr";
                case ReportType.ResidentialMarketActivityReport:
                    return "Ma";
                case ReportType.ResidentialSellersReport:
                    return "Sr";
                case ReportType.ResidentialMiniPropertyReport:
                    return "Mp";
                case ReportType.ResidentialNeighborhoodReport:
                    return "Nb";
                case ReportType.ResidentialSchoolReport:
                    return "Sc";
                case ReportType.ResidentialPropertyFlyer:
                    return "Fl";
                case ReportType.CommercialPropertyReport:
                    return "Cp";
                case ReportType.CommercialTradeAreaReport:
                    return "Ta";
                case ReportType.CommercialTradeAreaAnalysis:
                    return "Tx";
                case ReportType.CommercialBestBusinessesReport:
                    return "Bb";
                case ReportType.ResidentialValuationWorkbookReport:
                    return "Vw";
                case ReportType.ResidentialLocalEconomicAreaReport:
                    return "Le";
                case ReportType.ResidentialFederalEconomicAreaReport:
                    return "Fe";
                case ReportType.ResidentialCompanyReport:
                    return "Co";
                case ReportType.ResidentialBrokerDataToolsMarketDataReport:
                    return "Bd";
                case ReportType.ResidentialAssociationDataToolsMarketDataReport:
                    return "Ad";
                case ReportType.ResidentialOrgDataToolsMarketDataReport:
                    return "Od";
                case ReportType.ResidentialSellersProceedsReport:
                    return "Sp";
                case ReportType.CommercialTenantDataReport:
                    return "Td";
                case ReportType.ResidentialBuyerTourReport:
                    return "Bt";
                case ReportType.ResidentialHousingReport:
                    return "Hs";
                default:
                    // Types without a case get R, the only one-letter mark.
                    return "R";
            }
        }

        /// <summary>
        /// How long a sample of the report runs, for the report type's description.
        /// </summary>
        public static string GetSizeDescription(int samplePageCount)
        {
            // Zero or a negative count gives an empty string, so nothing is shown for a type
            // without a sample size.
            if (samplePageCount <= 0)
            {
                return string.Empty;
            }

            // The singular form is used only for exactly 1: 1 gives "Approximately 1 page" and 12
            // gives "Approximately 12 pages".
            return samplePageCount == 1 ? "Approximately 1 page" : "Approximately " + samplePageCount + " pages";
        }
    }
}
