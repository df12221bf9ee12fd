using System;
using System.Runtime.Serialization;

namespace ZENDENIX.Mobile.Shared.Sdk
{
    /// <summary>
    /// Request parameters used for a call to `SchoolRepository.Search`.
    /// </summary>
    [DataContract(Namespace = "http://www.propertydata.example/Services/")]
    public class SchoolSearchInputModel : SearchRequestBaseInputModel
    {
        /// <summary>
        /// If set, it uses the values from the saved search.  The `UserEnteredCriteria` parameter set, if any, will still override the values.
        /// </summary>
        [DataMember]
        public SchoolSearchCriteriaModel UserEnteredCriteria { get; set; }

        [DataMember]
        public Nullable<int> SearchCriteriaId { get; set; }

        /// <returns>A string that represents the current object.</returns>
        public override string ToString()
        {
            // Only the members declared here are printed; values from SearchRequestBaseInputModel
            // do not appear. UserEnteredCriteria shows only as null or "<object>", and a null
            // SearchCriteriaId prints as empty text.
            return "SchoolSearchInputModel { UserEnteredCriteria: " + (this.UserEnteredCriteria == null ? "null" : "<object>") + ", SearchCriteriaId: " + this.SearchCriteriaId.ToString() + " }";
        }
    }
}
