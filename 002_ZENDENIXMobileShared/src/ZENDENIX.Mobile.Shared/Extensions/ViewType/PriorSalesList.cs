using Newtonsoft.Json;

namespace ZENDENIX.Mobile.Shared
{
    /// <summary>
    /// The prior sales of a property from public records and from listings (MLS), one facet per sale.
    /// </summary>
    public class PriorSalesList
    {
        public PriorSalesList()
        {
            PublicRecords = new ActiveFacetedList<string>();
            MlsRecords = new ActiveFacetedList<string>();
            SalesTransactionsDataSourceType = PropertyDetailsEnums.SalesTransactionsDataSourceType.PublicRecord;
        }

        public ActiveFacetedList<string> PublicRecords { get; set; }

        public ActiveFacetedList<string> MlsRecords { get; set; }

        /// <summary>
        /// The source being shown.
        /// </summary>
        public PropertyDetailsEnums.SalesTransactionsDataSourceType SalesTransactionsDataSourceType { get; set; }

        /// <summary>
        /// The records of the source being shown.
        /// </summary>
        [JsonIgnore]
        public ActiveFacetedList<string> ActiveFacetedList =>
            SalesTransactionsDataSourceType == PropertyDetailsEnums.SalesTransactionsDataSourceType.MlsRecord ? MlsRecords : PublicRecords;
    }
}
