namespace ZENDENIX.Mobile.Shared.Sdk
{
    public class PropertySalesTransactionsViewModel
    {
        public System.Collections.Generic.List<ZENDENIX.Mobile.Shared.Sdk.PropertySalesTransactionListingRecordViewModel> ListingRecords { get; set; }

        public System.Collections.Generic.List<ZENDENIX.Mobile.Shared.Sdk.PropertySalesTransactionOrgRecordViewModel> OrgRecords { get; set; }

        public override string ToString()
        {
            return $"PropertySalesTransactionsViewModel {{ ListingRecords: {(ListingRecords != null ? $"<list with count {ListingRecords.Count}>" : "null")}, " +
                   $"OrgRecords: {(OrgRecords != null ? $"<list with count {OrgRecords.Count}>" : "null")} }}";
        }
    }
}
