/*
 * Describes one leasable suite of a property: identifiers, availability date, size, lease period
 * and term, and the unit the price is quoted per. Lease prices come in two parallel forms,
 * whole-number display values and precise decimal values, each for a single price and for a
 * low-high range.
 */
using System;
using System.Runtime.Serialization;

namespace ZENDENIX.Mobile.Shared.Sdk
{
    [DataContract(Namespace = "http://www.propertydata.example/Services/")]
    public class SuiteViewModel
    {
        [DataMember]
        public int PropertyId { get; set; }

        [DataMember]
        public string OrgId { get; set; }

        [DataMember]
        public string ListingId { get; set; }

        [DataMember]
        public string SuiteUnit { get; set; }

        [DataMember]
        public Nullable<DateTime> DateAvailable { get; set; }

        [DataMember]
        public Nullable<int> SuiteSize { get; set; }

        [DataMember]
        public Nullable<int> ForLeasePricePeriodInMonths { get; set; }

        [DataMember]
        public Nullable<int> LeaseTermInMonths { get; set; }

        /// <summary>
        /// The int display prices and the decimal Precise prices below are separate members.
        /// Nothing here derives one from the other, so a sender must fill both consistently.
        /// </summary>
        [DataMember]
        public Nullable<int> ForLeasePriceDisplay { get; set; }

        [DataMember]
        public Nullable<int> ForLeasePriceRangeLowDisplay { get; set; }

        [DataMember]
        public Nullable<int> ForLeasePriceRangeHighDisplay { get; set; }

        /// <summary>
        /// A decimal keeps fractional amounts such as 1.25 exactly, which the int display members
        /// above cannot hold.
        /// </summary>
        [DataMember]
        public Nullable<decimal> ForLeasePriceDisplayPrecise { get; set; }

        [DataMember]
        public Nullable<decimal> ForLeasePriceRangeLowDisplayPrecise { get; set; }

        [DataMember]
        public Nullable<decimal> ForLeasePriceRangeHighDisplayPrecise { get; set; }

        /// <summary>
        /// Not nullable, so an unset unit type holds the enum's zero value.
        /// </summary>
        [DataMember]
        public LeasePricePerUnitType ForLeasePricePerUnitType { get; set; }

        /// <summary>
        /// OBSOLETE
        /// </summary>
        [DataMember]
        public Nullable<int> LeasedPriceDisplay { get; set; }

        /// <returns>A string that represents the current object.</returns>
        public override string ToString()
        {
            // Every nullable member prints as empty text when unset, e.g. a suite with no
            // DateAvailable yields "DateAvailable: ,". The date uses the current culture's format.
            return "SuiteViewModel { PropertyId: " + this.PropertyId.ToString() + ", OrgId: " + OrgId + ", ListingId: " + ListingId + ", SuiteUnit: " + SuiteUnit + ", DateAvailable: " + this.DateAvailable.ToString() + ", SuiteSize: " + this.SuiteSize.ToString() + ", ForLeasePricePeriodInMonths: " + this.ForLeasePricePeriodInMonths.ToString() + ", LeaseTermInMonths: " + this.LeaseTermInMonths.ToString() + ", ForLeasePriceDisplay: " + this.ForLeasePriceDisplay.ToString() + ", ForLeasePriceRangeLowDisplay: " + this.ForLeasePriceRangeLowDisplay.ToString() + ", ForLeasePriceRangeHighDisplay: " + this.ForLeasePriceRangeHighDisplay.ToString() + ", ForLeasePriceDisplayPrecise: " + this.ForLeasePriceDisplayPrecise.ToString() + ", ForLeasePriceRangeLowDisplayPrecise: " + this.ForLeasePriceRangeLowDisplayPrecise.ToString() + ", ForLeasePriceRangeHighDisplayPrecise: " + this.ForLeasePriceRangeHighDisplayPrecise.ToString() + ", ForLeasePricePerUnitType: " + this.ForLeasePricePerUnitType.ToString() + ", LeasedPriceDisplay: " + this.LeasedPriceDisplay.ToString() + " }";
        }
    }
}
