using System.Runtime.Serialization;

namespace ZENDENIX.Mobile.Shared.Sdk
{
    /// <summary>
    /// Sorting of search results.
    /// 
    /// IMPLEMENTATION: Abstract base class was taken out due to it causing a problem where `SlashRoute` did not acknowledge that the `UpdateFilters` call was passing a derived class and only used the bse class.
    /// </summary>
    [DataContract(Namespace = "http://www.propertydata.example/Services/")]
    public class SortingModel
    {
        /// <summary>
        /// Current value of the Sorting Column Id.  This is the columns that the current user of this search session has set.
        /// </summary>
        [DataMember]
        public int CurrentSortColumnId { get; set; }

        /// <summary>
        /// Current value of the Sorting Direction.  This is the columns that the current user of this search session has set.
        /// </summary>
        [DataMember]
        public SortDirection CurrentSortDirection { get; set; }

        /// <returns>A string that represents the current object.</returns>
        public override string ToString()
        {
            // Both members are non-nullable. A sorting the user never set still carries column 0
            // and the SortDirection zero value, and it prints like any other choice.
            return "SortingModel { CurrentSortColumnId: " + this.CurrentSortColumnId.ToString() + ", CurrentSortDirection: " + this.CurrentSortDirection.ToString() + " }";
        }
    }
}
