/*
 * One sale-transaction record for a property, holding its recording date, document, price, buyer,
 * seller, loan, lender, transfer-tax and rate-rider fields, plus several transaction-kind flags.
 * Most numbers and dates are nullable, so absent values stay null rather than 0. Many rate and
 * rider terms are held as raw strings. ToString lists every property in declaration order on one
 * line and does no calculation.
 */
namespace ZENDENIX.Mobile.Shared.Sdk
{
    public class PropertySalesTransactionListingRecordViewModel
    {
        /// <summary>
        /// Held separately from RecordingDate and ContractDate; nothing here derives the year from
        /// either date.
        /// </summary>
        public System.Nullable<int> Year { get; set; }

        public string RecordType { get; set; }

        public System.Nullable<System.DateTime> RecordingDate { get; set; }

        public string DocumentType { get; set; }

        /// <summary>
        /// Nullable int, with its code kept as a separate string; the two are not checked against
        /// each other.
        /// </summary>
        public System.Nullable<int> SalesPrice { get; set; }

        public string SalesPriceCode { get; set; }

        public string BuyerName { get; set; }

        public string BuyerVesting { get; set; }

        public string BuyerID { get; set; }

        public string SellerName { get; set; }

        public string SellerID { get; set; }

        /// <summary>
        /// The first and second loan amounts are independent nullable ints; nothing here adds them.
        /// </summary>
        public System.Nullable<int> LoanAmount { get; set; }

        public System.Nullable<int> LoanAmount2nd { get; set; }

        public string LoanType { get; set; }

        public string TypeFinance { get; set; }

        /// <summary>
        /// Nullable decimal, unlike the rate-limit members below, which are strings.
        /// </summary>
        public System.Nullable<decimal> InterestRate { get; set; }

        public System.Nullable<System.DateTime> TDDueDate { get; set; }

        public string LenderName { get; set; }

        /// <summary>
        /// City, county and total transfer taxes are stored independently. Nothing here sums the
        /// first two into the third, so 100 and 50 do not set 150.
        /// </summary>
        public System.Nullable<int> CityTransferTax { get; set; }

        public System.Nullable<int> CountyTransferTax { get; set; }

        public System.Nullable<int> TotalTransferTax { get; set; }

        public string MailingAddress { get; set; }

        public string CareOfName { get; set; }

        public string DocumentNumber { get; set; }

        public string BookNumber { get; set; }

        public string PageNumber { get; set; }

        public System.Nullable<System.DateTime> ContractDate { get; set; }

        public string PartialTransfer { get; set; }

        public string MortgageDocNumber { get; set; }

        /// <summary>
        /// From here to PrepaymentPenaltyRiderTerm the rider and rate terms are strings. They print
        /// exactly as received and must be parsed before any arithmetic or comparison.
        /// </summary>
        public string FixedStep { get; set; }

        public string AdjRateRider { get; set; }

        public string AdjRateIndex { get; set; }

        public string InterestOnlyPeriod { get; set; }

        public string RateChangeFrequency { get; set; }

        public System.Nullable<System.DateTime> FixedToAdjustableRateRiderFirstChangeDate { get; set; }

        public string ChangeIndex { get; set; }

        public string IntRateNotGreater { get; set; }

        public string IntRateNotLess { get; set; }

        public string MaximumInterest { get; set; }

        public string PrepaymentRider { get; set; }

        public string PrepaymentPenaltyRiderTerm { get; set; }

        /// <summary>
        /// These flags are non-nullable and default to false when unset, so false cannot be told
        /// apart from missing.
        /// </summary>
        public bool CashPurchase { get; set; }

        public bool InterFamily { get; set; }

        public bool ConstructionLoan { get; set; }

        public bool EquityCreditLine { get; set; }

        public bool StandAloneRefinance { get; set; }

        public string TitleCompanyName { get; set; }

        public override string ToString()
        {
            // Null nullable values print as empty after their labels. Dates and decimals follow
            // the current culture's formatting.
            return $"PropertySalesTransactionListingRecordViewModel {{ Year: {Year}, RecordType: {RecordType}, RecordingDate: {RecordingDate}, " +
                   $"DocumentType: {DocumentType}, SalesPrice: {SalesPrice}, SalesPriceCode: {SalesPriceCode}, BuyerName: {BuyerName}, " +
                   $"BuyerVesting: {BuyerVesting}, BuyerID: {BuyerID}, SellerName: {SellerName}, SellerID: {SellerID}, " +
                   $"LoanAmount: {LoanAmount}, LoanAmount2nd: {LoanAmount2nd}, LoanType: {LoanType}, TypeFinance: {TypeFinance}, " +
                   $"InterestRate: {InterestRate}, TDDueDate: {TDDueDate}, LenderName: {LenderName}, CityTransferTax: {CityTransferTax}, " +
                   $"CountyTransferTax: {CountyTransferTax}, TotalTransferTax: {TotalTransferTax}, MailingAddress: {MailingAddress}, " +
                   $"CareOfName: {CareOfName}, DocumentNumber: {DocumentNumber}, BookNumber: {BookNumber}, PageNumber: {PageNumber}, " +
                   $"ContractDate: {ContractDate}, PartialTransfer: {PartialTransfer}, MortgageDocNumber: {MortgageDocNumber}, " +
                   $"FixedStep: {FixedStep}, AdjRateRider: {AdjRateRider}, AdjRateIndex: {AdjRateIndex}, " +
                   $"InterestOnlyPeriod: {InterestOnlyPeriod}, RateChangeFrequency: {RateChangeFrequency}, " +
                   $"FixedToAdjustableRateRiderFirstChangeDate: {FixedToAdjustableRateRiderFirstChangeDate}, ChangeIndex: {ChangeIndex}, " +
                   $"IntRateNotGreater: {IntRateNotGreater}, IntRateNotLess: {IntRateNotLess}, MaximumInterest: {MaximumInterest}, " +
                   $"PrepaymentRider: {PrepaymentRider}, PrepaymentPenaltyRiderTerm: {PrepaymentPenaltyRiderTerm}, " +
                   $"CashPurchase: {CashPurchase}, InterFamily: {InterFamily}, ConstructionLoan: {ConstructionLoan}, " +
                   $"EquityCreditLine: {EquityCreditLine}, StandAloneRefinance: {StandAloneRefinance}, TitleCompanyName: {TitleCompanyName} }}";
        }
    }
}
