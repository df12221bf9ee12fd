using System;
using System.Runtime.Serialization;

namespace ZENDENIX.Mobile.Shared.Sdk
{
    [DataContract(Namespace = "http://www.propertydata.example/Services/")]
    public class SearchRequestBaseInputModel
    {
        /// <summary>
        /// If passed in, then `OriginalQuery` can be any sort of string value to help narrow down the value of the `PlaceId`.
        /// Examples: School District Name, School Name, School Attendance Zone, MLS Number, etc.
        /// </summary>
        [DataMember]
        public Nullable<int> PlaceId { get; set; }

        [DataMember]
        public SearchAreaModel CustomSearchArea { get; set; }

        [DataMember]
        public string OriginalQuery { get; set; }

        /// <returns>A string that represents the current object.</returns>
        public override string ToString()
        {
            // CustomSearchArea prints only as "null" or "<object>". A PlaceId without a value
            // prints as empty text, so "PlaceId: ," means none was passed.
            return "SearchRequestBaseInputModel { PlaceId: " + this.PlaceId.ToString() + ", CustomSearchArea: " + (this.CustomSearchArea == null ? "null" : "<object>") + ", OriginalQuery: " + OriginalQuery + " }";
        }
    }
}
