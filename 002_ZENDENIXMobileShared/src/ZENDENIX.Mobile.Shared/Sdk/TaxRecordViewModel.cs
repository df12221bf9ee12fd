/*
 * Holds one tax record of a property: assessed values and assessor market values, each group with
 * its own year, plus tax details such as the rate area, tax amount, account and exemption codes.
 * Amounts and years are plain int, so zero is the only way to show a missing value.
 */
using System.Runtime.Serialization;

namespace ZENDENIX.Mobile.Shared.Sdk
{
    [DataContract(Namespace = "http://www.propertydata.example/Services/")]
    public class TaxRecordViewModel
    {
        [DataMember]
        public int AssessmentYear { get; set; }

        /// <summary>
        /// Amounts are whole numbers in an int, capped at 2,147,483,647, and fractional amounts
        /// cannot be represented.
        /// </summary>
        [DataMember]
        public int AssessedLandValue { get; set; }

        [DataMember]
        public int AssessedLandImprovement { get; set; }

        /// <summary>
        /// The total is carried as its own member. Nothing here checks it against land plus
        /// improvement; for example, 100000 and 250000 are not summed into 350000.
        /// </summary>
        [DataMember]
        public int TotalAssessedValue { get; set; }

        [DataMember]
        public int MarketValueYear { get; set; }

        [DataMember]
        public int MarketLandValue { get; set; }

        [DataMember]
        public int MarketImprovementValue { get; set; }

        [DataMember]
        public int TotalAssessorMarketValue { get; set; }

        /// <summary>
        /// Codes and identifiers are strings, so leading zeros and letters survive serialization.
        /// </summary>
        [DataMember]
        public string TaxRateCodeArea { get; set; }

        [DataMember]
        public int TaxYear { get; set; }

        [DataMember]
        public int TotalTaxAmount { get; set; }

        [DataMember]
        public string TaxAccountID { get; set; }

        [DataMember]
        public string TaxExemptionCode { get; set; }

        [DataMember]
        public string CAHomeOwnerExemption { get; set; }

        /// <summary>
        /// Stored as a string, unlike the int year members above.
        /// </summary>
        [DataMember]
        public string DelinquentYear { get; set; }

        /// <returns>A string that represents the current object.</returns>
        public override string ToString()
        {
            // Int members print in the default numeric format, without group separators, e.g.
            // 350000.
            return "TaxRecordViewModel { AssessmentYear: " + this.AssessmentYear.ToString() + ", AssessedLandValue: " + this.AssessedLandValue.ToString() + ", AssessedLandImprovement: " + this.AssessedLandImprovement.ToString() + ", TotalAssessedValue: " + this.TotalAssessedValue.ToString() + ", MarketValueYear: " + this.MarketValueYear.ToString() + ", MarketLandValue: " + this.MarketLandValue.ToString() + ", MarketImprovementValue: " + this.MarketImprovementValue.ToString() + ", TotalAssessorMarketValue: " + this.TotalAssessorMarketValue.ToString() + ", TaxRateCodeArea: " + TaxRateCodeArea + ", TaxYear: " + this.TaxYear.ToString() + ", TotalTaxAmount: " + this.TotalTaxAmount.ToString() + ", TaxAccountID: " + TaxAccountID + ", TaxExemptionCode: " + TaxExemptionCode + ", CAHomeOwnerExemption: " + CAHomeOwnerExemption + ", DelinquentYear: " + DelinquentYear + " }";
        }
    }
}
