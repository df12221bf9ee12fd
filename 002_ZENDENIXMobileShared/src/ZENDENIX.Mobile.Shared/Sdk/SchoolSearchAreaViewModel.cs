using System.Collections.Generic;
using System.Runtime.Serialization;

namespace ZENDENIX.Mobile.Shared.Sdk
{
    /// <summary>
    /// None of the members is initialized, so SearchAreaMapPolygons may be null; readers must check
    /// for null before using Count, as ToString does.
    /// </summary>
    [DataContract(Namespace = "http://www.propertydata.example/Services/")]
    public class SchoolSearchAreaViewModel
    {
        /// <summary>
        /// Set only for `SchoolDistrict` or `SchoolAttendanceZone` Search Area types.
        /// `Null` for all other types.
        /// </summary>
        [DataMember]
        public long? SearchAreaId { get; set; }

        /// <summary>
        /// The bounding rectangle around the `SearchArea`.
        /// </summary>
        [DataMember]
        public GeoRectangleModel SearchAreaBoundingRectangle { get; set; }

        /// <summary>
        /// The centroid of the search area.
        /// </summary>
        [DataMember]
        public GeoPointModel SearchAreaCentroid { get; set; }

        /// <summary>
        /// The polylines/polygons to show as an outline over the map, representing the search area.
        /// </summary>
        [DataMember]
        public List<GeoPolygonModel> SearchAreaMapPolygons { get; set; }

        /// <returns>A string that represents the current object.</returns>
        public override string ToString()
        {
            // Nested geometry prints only as null or "<object>", and the polygon list prints only
            // as its count, so large outlines never end up in this text. A null SearchAreaId
            // prints as empty text.
            return "SchoolSearchAreaViewModel { SearchAreaId: " + this.SearchAreaId.ToString() + ", SearchAreaBoundingRectangle: " + (this.SearchAreaBoundingRectangle == null ? "null" : "<object>") + ", SearchAreaCentroid: " + (this.SearchAreaCentroid == null ? "null" : "<object>") + ", SearchAreaMapPolygons: " + (this.SearchAreaMapPolygons == null ? "null" : "<list with count " + this.SearchAreaMapPolygons.Count.ToString() + ">") + " }";
        }
    }
}
