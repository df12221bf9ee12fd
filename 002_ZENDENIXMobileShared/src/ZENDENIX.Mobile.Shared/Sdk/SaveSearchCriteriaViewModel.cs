/*
 * Wraps a property search criteria object together with two flags about default sort and default
 * filters, serialized as a data contract.
 */
using System.Runtime.Serialization;

namespace ZENDENIX.Mobile.Shared.Sdk
{
    [DataContract(Namespace = "http://www.propertydata.example/Services/")]
    public class SaveSearchCriteriaViewModel
    {
        [DataMember]
        public PropertySearchCriteriaModel Criteria { get; set; }

        [DataMember]
        public bool HasDefaultSort { get; set; }

        [DataMember]
        public bool HasDefaultFilters { get; set; }

        /// <returns>A string that represents the current object.</returns>
        public override string ToString()
        {
            // Criteria is reported only as null or "<object>", so its contents do not appear in
            // this string.
            return "SaveSearchCriteriaViewModel { Criteria: " + (this.Criteria == null ? "null" : "<object>") + ", HasDefaultSort: " + this.HasDefaultSort.ToString() + ", HasDefaultFilters: " + this.HasDefaultFilters.ToString() + " }";
        }
    }
}
