/*
 * Pairs a school district's place id with its name as a data contract. ToString prints both, with
 * a null name shown as empty text.
 */
using System.Runtime.Serialization;

namespace ZENDENIX.Mobile.Shared.Sdk
{
    [DataContract(Namespace = "http://www.propertydata.example/Services/")]
    public class SchoolDistrictViewModel
    {
        [DataMember]
        public int PlaceId { get; set; }

        [DataMember]
        public string DistrictName { get; set; }

        /// <returns>A string that represents the current object.</returns>
        public override string ToString()
        {
            return "SchoolDistrictViewModel { PlaceId: " + this.PlaceId.ToString() + ", DistrictName: " + DistrictName + " }";
        }
    }
}
