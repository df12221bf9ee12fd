/*
 * Holds diagnostic data for a school search: two filter sets as JSON strings and the full resolved
 * search area.
 */
using System.Runtime.Serialization;

namespace ZENDENIX.Mobile.Shared.Sdk
{
    [DataContract(Namespace = "http://www.propertydata.example/Services/")]
    public class SchoolSearchDebugViewModel
    {
        [DataMember]
        public string FiltersJson { get; set; }

        [DataMember]
        public string DefaultFiltersJson { get; set; }

        [DataMember]
        public SearchAreaModel FullSearchArea { get; set; }

        /// <returns>A string that represents the current object.</returns>
        public override string ToString()
        {
            // The JSON strings are printed in full, while FullSearchArea shows only as null or
            // "<object>".
            return "SchoolSearchDebugViewModel { FiltersJson: " + FiltersJson + ", DefaultFiltersJson: " + DefaultFiltersJson + ", FullSearchArea: " + (this.FullSearchArea == null ? "null" : "<object>") + " }";
        }
    }
}
