/*
 * Describes one unit: its number, actual rent, approximate size range in square feet, and bath and
 * bed counts. Every numeric value is optional.
 */
using System;
using System.Runtime.Serialization;

namespace ZENDENIX.Mobile.Shared.Sdk
{
    [DataContract(Namespace = "http://www.propertydata.example/Services/")]
    public class UnitViewModel
    {
        [DataMember]
        public string UnitNumber { get; set; }

        [DataMember]
        public Nullable<int> ActualRent { get; set; }

        /// <summary>
        /// The low and high bounds are separate members; nothing here checks that low does not
        /// exceed high.
        /// </summary>
        [DataMember]
        public Nullable<int> ApproximateSqFtRangeLow { get; set; }

        [DataMember]
        public Nullable<int> ApproximateSqFtRangeHigh { get; set; }

        /// <summary>
        /// A decimal, so fractional bath counts such as 1.5 are kept exactly, while beds are whole
        /// numbers.
        /// </summary>
        [DataMember]
        public Nullable<decimal> NumberBaths { get; set; }

        [DataMember]
        public Nullable<int> NumberBeds { get; set; }

        /// <returns>A string that represents the current object.</returns>
        public override string ToString()
        {
            // Unset numeric values print as empty text.
            return "UnitViewModel { UnitNumber: " + UnitNumber + ", ActualRent: " + this.ActualRent.ToString() + ", ApproximateSqFtRangeLow: " + this.ApproximateSqFtRangeLow.ToString() + ", ApproximateSqFtRangeHigh: " + this.ApproximateSqFtRangeHigh.ToString() + ", NumberBaths: " + this.NumberBaths.ToString() + ", NumberBeds: " + this.NumberBeds.ToString() + " }";
        }
    }
}
