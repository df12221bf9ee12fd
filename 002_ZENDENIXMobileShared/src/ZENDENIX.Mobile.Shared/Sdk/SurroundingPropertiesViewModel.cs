/*
 * Splits nearby properties into two lists of the same item type: public records and non-public
 * records.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace ZENDENIX.Mobile.Shared.Sdk
{
    [DataContract(Namespace = "http://www.propertydata.example/Services/")]
    public class SurroundingPropertiesViewModel
    {
        [DataMember]
        public List<SurroundingPropertyViewModel> PublicRecords { get; set; }

        [DataMember]
        public List<SurroundingPropertyViewModel> NonPublicRecords { get; set; }

        /// <returns>A string that represents the current object.</returns>
        public override string ToString()
        {
            // Each list prints as null or by its count, so a missing list and an empty one ("<list
            // with count 0>") can be told apart.
            return "SurroundingPropertiesViewModel { PublicRecords: " + (this.PublicRecords == null ? "null" : "<list with count " + this.PublicRecords.Count.ToString() + ">") + ", NonPublicRecords: " + (this.NonPublicRecords == null ? "null" : "<list with count " + this.NonPublicRecords.Count.ToString() + ">") + " }";
        }
    }
}
