namespace ZENDENIX.Mobile.Shared.Sdk
{
    public enum ReportType
    {
        NotAssigned = 0,
        ResidentialPropertyReport = 1,
        ResidentialMarketActivityReport = 2,
        ResidentialSellersReport = 3,
        ResidentialMiniPropertyReport = 4,
        ResidentialNeighborhoodReport = 5,
        ResidentialSchoolReport = 6,
        ResidentialPropertyFlyer = 7,
        CommercialPropertyReport = 8,
        CommercialTradeAreaReport = 9,
        CommercialTradeAreaAnalysis = 10,
        CommercialBestBusinessesReport = 11,
        ResidentialValuationWorkbookReport = 12,
        ResidentialLocalEconomicAreaReport = 15,
        ResidentialFederalEconomicAreaReport = 16,
        ResidentialCompanyReport = 17,
        ResidentialBrokerDataToolsMarketDataReport = 18,
        ResidentialAssociationDataToolsMarketDataReport = 19,
        ResidentialOrgDataToolsMarketDataReport = 20,
        ResidentialSellersProceedsReport = 21,
        CommercialTenantDataReport = 22,
        ResidentialBuyerTourReport = 23,
        ResidentialHousingReport = 24,
        Unknown = -1
    }
}
