/*
 * Summarizes one saved property search for listing: its id, name, mode, search type, optional
 * address type and last modification time.
 */
using System;
using System.Runtime.Serialization;

namespace ZENDENIX.Mobile.Shared.Sdk
{
    [DataContract(Namespace = "http://www.propertydata.example/Services/")]
    public class SavedPropertySearchDetailViewModel
    {
        [DataMember]
        public long SearchCriteriaId { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public PropertyMode PropertyMode { get; set; }

        [DataMember]
        public SearchType SearchType { get; set; }

        /// <summary>
        /// Nullable, so a search without an address type serializes as nil rather than as a default
        /// enum member.
        /// </summary>
        [DataMember]
        public Nullable<AddressType> AddressType { get; set; }

        /// <summary>
        /// For sorting.
        /// </summary>
        [DataMember]
        public DateTime LastModifiedDateTime { get; set; }

        /// <returns>A string that represents the current object.</returns>
        public override string ToString()
        {
            // A null AddressType prints as empty text. LastModifiedDateTime is formatted with the
            // current culture's default date pattern.
            return "SavedPropertySearchDetailViewModel { SearchCriteriaId: " + this.SearchCriteriaId.ToString() + ", Name: " + Name + ", PropertyMode: " + this.PropertyMode.ToString() + ", SearchType: " + this.SearchType.ToString() + ", AddressType: " + this.AddressType.ToString() + ", LastModifiedDateTime: " + this.LastModifiedDateTime.ToString() + " }";
        }
    }
}
