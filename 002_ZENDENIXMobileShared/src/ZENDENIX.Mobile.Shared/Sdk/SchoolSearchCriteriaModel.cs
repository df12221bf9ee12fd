/*
 * Adds school-specific filters to the shared search criteria base: a name filter and three
 * optional school-level switches.
 */
using System;
using System.Runtime.Serialization;

namespace ZENDENIX.Mobile.Shared.Sdk
{
    [DataContract(Namespace = "http://www.propertydata.example/Services/")]
    public class SchoolSearchCriteriaModel : SearchCriteriaBaseModel
    {
        [DataMember]
        public string SchoolName { get; set; }

        /// <summary>
        /// The three level flags are nullable, so unset, true and false are three distinct states
        /// on the wire.
        /// </summary>
        [DataMember]
        public Nullable<bool> IncludeHighSchools { get; set; }

        [DataMember]
        public Nullable<bool> IncludeMiddleSchools { get; set; }

        [DataMember]
        public Nullable<bool> IncludeElementarySchools { get; set; }

        /// <returns>A string that represents the current object.</returns>
        public override string ToString()
        {
            // Prints only the members declared here; inherited criteria such as the search area
            // are not included.
            return "SchoolSearchCriteriaModel { SchoolName: " + SchoolName + ", IncludeHighSchools: " + this.IncludeHighSchools.ToString() + ", IncludeMiddleSchools: " + this.IncludeMiddleSchools.ToString() + ", IncludeElementarySchools: " + this.IncludeElementarySchools.ToString() + " }";
        }
    }
}
