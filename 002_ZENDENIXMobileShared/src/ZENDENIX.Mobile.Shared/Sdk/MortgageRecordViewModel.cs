/*
 * Flat record of a single mortgage recording: recording and contract dates, borrower and lender
 * details, loan amount, rate and term, adjustable-rate and prepayment rider terms, title company,
 * and flags for cash purchase, construction loan, equity line and stand-alone refinance. Most
 * terms, including rate limits and loan term, are kept as strings exactly as received; only the
 * interest rate is a decimal and the loan amount an int.
 */
using System;
using Newtonsoft.Json;

namespace ZENDENIX.Mobile.Shared.Sdk
{
	public class MortgageRecordViewModel
	{
		/// <summary>
		/// Non-nullable flags default to false, so an absent flag and an explicit false cannot be
		/// told apart here.
		/// </summary>
		public bool CashPurchase { get; set; }
		public bool ConstructionLoan { get; set; }
		public bool EquityCreditLine { get; set; }
		public bool StandAloneRefinance { get; set; }
		public DateTime? ContractDate { get; set; }
		public DateTime? FixedToAdjustableRateRiderFirstChangeDate { get; set; }
		public DateTime? RecordingDate { get; set; }
		public DateTime? TotalDueDate { get; set; }
		/// <summary>
		/// Nullable decimal; ToString prints it with the current culture's decimal separator, so
		/// 4.25 may appear as "4,25".
		/// </summary>
		public decimal? InterestRate { get; set; }
		/// <summary>
		/// An int caps the amount at int.MaxValue (2,147,483,647); a null amount prints as empty
		/// text.
		/// </summary>
		public int? LoanAmount { get; set; }
		public string AdjRateIndex { get; set; }
		public string AdjustableRateRider { get; set; }
		public string BookNumber { get; set; }
		public string Borrower1ID { get; set; }
		public string BorrowerName { get; set; }
		public string ChangeIndex { get; set; }
		public string DocumentNumber { get; set; }
		public string FinanceType { get; set; }
		public string FixedStep { get; set; }
		/// <summary>
		/// Rate bounds stay text, so comparing them with InterestRate needs parsing first.
		/// </summary>
		public string IntRateNotGreater { get; set; }
		public string IntRateNotLess { get; set; }
		public string InterestOnlyPeriod { get; set; }
		public string LenderDBA { get; set; }
		public string LenderMailAddress { get; set; }
		public string LenderName { get; set; }
		public string LenderType { get; set; }
		public string LoanNumber { get; set; }
		public string LoanTermYear { get; set; }
		public string LoanType { get; set; }
		public string MailAddress { get; set; }
		public string MaximumInterest { get; set; }
		public string PageNumber { get; set; }
		public string PrepaymentPenaltyRiderTerm { get; set; }
		public string PrepaymentRider { get; set; }
		public string RateChangeFreq { get; set; }
		public string TitleCompany { get; set; }
		public string VestingType { get; set; }

		/// <summary>
		/// Prints all 37 properties, grouped differently from their declaration order; null strings
		/// and null dates show as empty text, not "null".
		/// </summary>
		public override string ToString()
		{
			return "MortgageRecordViewModel { RecordingDate: " + RecordingDate + ", LoanType: " + LoanType + ", BorrowerName: " + BorrowerName + ", Borrower1ID: " + Borrower1ID + ", VestingType: " + VestingType + ", LoanAmount: " + LoanAmount + ", FinanceType: " + FinanceType + ", InterestRate: " + InterestRate + ", LoanTermYear: " + LoanTermYear + ", TotalDueDate: " + TotalDueDate + ", LenderName: " + LenderName + ", LenderDBA: " + LenderDBA + ", LenderType: " + LenderType + ", LenderMailAddress: " + LenderMailAddress + ", MailAddress: " + MailAddress + ", LoanNumber: " + LoanNumber + ", DocumentNumber: " + DocumentNumber + ", BookNumber: " + BookNumber + ", PageNumber: " + PageNumber + ", ContractDate: " + ContractDate + ", FixedStep: " + FixedStep + ", AdjustableRateRider: " + AdjustableRateRider + ", AdjRateIndex: " + AdjRateIndex + ", InterestOnlyPeriod: " + InterestOnlyPeriod + ", RateChangeFreq: " + RateChangeFreq + ", FixedToAdjustableRateRiderFirstChangeDate: " + FixedToAdjustableRateRiderFirstChangeDate + ", ChangeIndex: " + ChangeIndex + ", IntRateNotGreater: " + IntRateNotGreater + ", IntRateNotLess: " + IntRateNotLess + ", MaximumInterest: " + MaximumInterest + ", PrepaymentRider: " + PrepaymentRider + ", PrepaymentPenaltyRiderTerm: " + PrepaymentPenaltyRiderTerm + ", CashPurchase: " + CashPurchase + ", ConstructionLoan: " + ConstructionLoan + ", EquityCreditLine: " + EquityCreditLine + ", StandAloneRefinance: " + StandAloneRefinance + ", TitleCompany: " + TitleCompany + " }";
		}
	}
}
