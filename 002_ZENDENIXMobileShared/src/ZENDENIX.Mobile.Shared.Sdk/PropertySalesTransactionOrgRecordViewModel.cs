/*
 * One sale or listing record tied to an org, holding its listing id, prices, dates, agent and
 * office contacts, owner, tax figures and sale terms. Only Year is nullable. Prices, amounts and
 * dates are plain value types, so unset ones read as 0 or DateTime.MinValue instead of null.
 * ToString prints every member in declaration order on one line.
 */
namespace ZENDENIX.Mobile.Shared.Sdk
{
    public class PropertySalesTransactionOrgRecordViewModel
    {
        public System.Nullable<int> Year { get; set; }

        public string RecordType { get; set; }

        public string OrgName { get; set; }

        public string ListingId { get; set; }

        /// <summary>
        /// Plain int, unlike the nullable SalesPrice of the listing record, so an unset sale price
        /// is 0.
        /// </summary>
        public int SalePrice { get; set; }

        public System.DateTime SaleDate { get; set; }

        public string Agent { get; set; }

        public string AgentEmail { get; set; }

        public string AgentPhone { get; set; }

        public string Office { get; set; }

        public string OfficePhone { get; set; }

        public string SellingAgent { get; set; }

        public string SellingOffice { get; set; }

        public string ListingAgent { get; set; }

        public string ListingAgentEmail { get; set; }

        public string Owner { get; set; }

        public int TaxAmount { get; set; }

        public string TaxPeriod { get; set; }

        /// <summary>
        /// Stored beside TaxAmount and TaxPeriod; nothing here computes the amount from the rate.
        /// </summary>
        public decimal TaxRate { get; set; }

        public System.DateTime ListDate { get; set; }

        /// <summary>
        /// Latest and original list prices are stored separately; nothing here compares them or
        /// derives one from the other.
        /// </summary>
        public int LatestListPrice { get; set; }

        public int OriginalListPrice { get; set; }

        public string ListPriceExclusions { get; set; }

        public string ListingAgreement { get; set; }

        public string SaleTerms { get; set; }

        public string FinancingTerms { get; set; }

        public string TransferOfPosession { get; set; }

        /// <summary>
        /// Closing, escrow, list and sale dates are non-nullable and unrelated here, so no ordering
        /// between them is enforced.
        /// </summary>
        public System.DateTime ClosingDate { get; set; }

        public System.DateTime EscrowDate { get; set; }

        public string OtherExclusion { get; set; }

        public override string ToString()
        {
            // Every DateTime member prints as a full date even when unset. For example, an unset
            // ClosingDate prints DateTime.MinValue in the current culture's format.
            return $"PropertySalesTransactionOrgRecordViewModel {{ Year: {Year}, RecordType: {RecordType}, OrgName: {OrgName}, " +
                   $"ListingId: {ListingId}, SalePrice: {SalePrice}, SaleDate: {SaleDate}, Agent: {Agent}, AgentEmail: {AgentEmail}, " +
                   $"AgentPhone: {AgentPhone}, Office: {Office}, OfficePhone: {OfficePhone}, SellingAgent: {SellingAgent}, " +
                   $"SellingOffice: {SellingOffice}, ListingAgent: {ListingAgent}, ListingAgentEmail: {ListingAgentEmail}, " +
                   $"Owner: {Owner}, TaxAmount: {TaxAmount}, TaxPeriod: {TaxPeriod}, TaxRate: {TaxRate}, ListDate: {ListDate}, " +
                   $"LatestListPrice: {LatestListPrice}, OriginalListPrice: {OriginalListPrice}, ListPriceExclusions: {ListPriceExclusions}, " +
                   $"ListingAgreement: {ListingAgreement}, SaleTerms: {SaleTerms}, FinancingTerms: {FinancingTerms}, " +
                   $"TransferOfPosession: {TransferOfPosession}, ClosingDate: {ClosingDate}, EscrowDate: {EscrowDate}, " +
                   $"OtherExclusion: {OtherExclusion} }}";
        }
    }
}
