/*
 * Describes one sortable column: its numeric id, its display text and a default sort direction.
 */
using System.Runtime.Serialization;

namespace ZENDENIX.Mobile.Shared.Sdk
{
    [DataContract(Namespace = "http://www.propertydata.example/Services/")]
    public class SortColumnViewModel
    {
        [DataMember]
        public int SortColumnId { get; set; }

        [DataMember]
        public string Description { get; set; }

        [DataMember]
        public SortDirection DefaultSortDirection { get; set; }

        /// <returns>A string that represents the current object.</returns>
        public override string ToString()
        {
            // The direction enum prints by name, or as its number if the value is undefined.
            return "SortColumnViewModel { SortColumnId: " + this.SortColumnId.ToString() + ", Description: " + Description + ", DefaultSortDirection: " + this.DefaultSortDirection.ToString() + " }";
        }
    }
}
