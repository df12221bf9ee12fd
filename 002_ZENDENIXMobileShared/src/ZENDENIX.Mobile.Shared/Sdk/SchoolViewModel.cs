/*
 * Describes one school for display and mapping: identity, level and type, postal address,
 * centroid, contact and grade details, district name, and up to three attendance zone place ids.
 * It is a plain data contract with no logic beyond a one-line ToString.
 */
using System;
using System.Runtime.Serialization;

namespace ZENDENIX.Mobile.Shared.Sdk
{
    [DataContract(Namespace = "http://www.propertydata.example/Services/")]
    public class SchoolViewModel
    {
        /// <summary>
        /// Nullable, so a school without an id serializes as nil instead of zero.
        /// </summary>
        [DataMember]
        public Nullable<int> SchoolId { get; set; }

        [DataMember]
        public string SchoolName { get; set; }

        [DataMember]
        public SchoolLevelFlag SchoolLevel { get; set; }

        [DataMember]
        public SchoolType SchoolType { get; set; }

        [DataMember]
        public string StreetAddress { get; set; }

        [DataMember]
        public string StreetAddressLine2 { get; set; }

        [DataMember]
        public string City { get; set; }

        [DataMember]
        public string State { get; set; }

        [DataMember]
        public string Zip { get; set; }

        /// <summary>
        /// Only a reference to the geographic point; ToString reports it as null or
        /// "&lt;object&gt;" and never prints its coordinates.
        /// </summary>
        [DataMember]
        public GeoPointModel Centroid { get; set; }

        [DataMember]
        public string Phone { get; set; }

        [DataMember]
        public string GradesServed { get; set; }

        [DataMember]
        public string OverallGrade { get; set; }

        [DataMember]
        public string SchoolDistrictName { get; set; }

        /// <summary>
        /// Each attendance zone id is nullable, so a school can carry none, some or all three.
        /// </summary>
        [DataMember]
        public Nullable<int> ElementarySchoolAttendanceZonePlaceId { get; set; }

        [DataMember]
        public Nullable<int> HighSchoolAttendanceZonePlaceId { get; set; }

        [DataMember]
        public Nullable<int> MiddleSchoolAttendanceZonePlaceId { get; set; }

        /// <returns>A string that represents the current object.</returns>
        public override string ToString()
        {
            // Null ids print as empty text, and Centroid shows only as null or "<object>". Every
            // string member is printed as it is, with null as empty text.
            return "SchoolViewModel { SchoolId: " + this.SchoolId.ToString() + ", SchoolName: " + SchoolName + ", SchoolLevel: " + this.SchoolLevel.ToString() + ", SchoolType: " + this.SchoolType.ToString() + ", StreetAddress: " + StreetAddress + ", StreetAddressLine2: " + StreetAddressLine2 + ", City: " + City + ", State: " + State + ", Zip: " + Zip + ", Centroid: " + (this.Centroid == null ? "null" : "<object>") + ", Phone: " + Phone + ", GradesServed: " + GradesServed + ", OverallGrade: " + OverallGrade + ", SchoolDistrictName: " + SchoolDistrictName + ", ElementarySchoolAttendanceZonePlaceId: " + this.ElementarySchoolAttendanceZonePlaceId.ToString() + ", HighSchoolAttendanceZonePlaceId: " + this.HighSchoolAttendanceZonePlaceId.ToString() + ", MiddleSchoolAttendanceZonePlaceId: " + this.MiddleSchoolAttendanceZonePlaceId.ToString() + " }";
        }
    }
}
