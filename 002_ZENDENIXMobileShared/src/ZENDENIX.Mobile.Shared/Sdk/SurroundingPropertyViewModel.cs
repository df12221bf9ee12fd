using System;
using System.Runtime.Serialization;

namespace ZENDENIX.Mobile.Shared.Sdk
{
    [DataContract(Namespace = "http://www.propertydata.example/Services/")]
    public class SurroundingPropertyViewModel
    {
        [DataMember]
        public int ZipPlaceId { get; set; }

        [DataMember]
        public int PropertyId { get; set; }

        [DataMember]
        public string OrgId { get; set; }

        [DataMember]
        public string ListingId { get; set; }

        [DataMember]
        public GeoPointModel Centroid { get; set; }

        /// <summary>
        /// We use this list instead of Status ENum to avoid the problem of adding new Enum values breaking mobile code (before they can get updated).
        /// </summary>
        [DataMember]
        public PropertyStatusIcon PropertyStatusIcon { get; set; }

        [DataMember]
        public string MapPinLabel { get; set; }

        /// <summary>
        /// This is not nullable: a value missing from the data reads as false, the same as an
        /// unsaved property.
        /// </summary>
        [DataMember]
        public bool IsSaved { get; set; }

        /// <returns>A string that represents the current object.</returns>
        public override string ToString()
        {
            // Centroid may be null and prints only as "null" or "<object>". PropertyStatusIcon
            // prints by name.
            return "SurroundingPropertyViewModel { ZipPlaceId: " + this.ZipPlaceId.ToString() + ", PropertyId: " + this.PropertyId.ToString() + ", OrgId: " + OrgId + ", ListingId: " + ListingId + ", Centroid: " + (this.Centroid == null ? "null" : "<object>") + ", PropertyStatusIcon: " + this.PropertyStatusIcon.ToString() + ", MapPinLabel: " + MapPinLabel + ", IsSaved: " + this.IsSaved.ToString() + " }";
        }
    }
}
