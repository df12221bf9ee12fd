/*
 * Describes a search area end to end: how it was entered (category, query, address details,
 * expansion distance), the map viewport, the resolved geometry, several display strings, its
 * stored identity and its timestamps. Nothing in the type computes or checks these values; every
 * member is set by whoever fills the contract. Its only method, ToString, flattens the members
 * into one line.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace ZENDENIX.Mobile.Shared.Sdk
{
    [DataContract(Namespace = "http://www.propertydata.example/Services/")]
    public class SearchAreaModel
    {
        [DataMember]
        public SearchAreaCategory SearchAreaCategory { get; set; }

        /// <summary>
        /// Nullable id of another search area. A null value serializes as nil and prints as empty
        /// text.
        /// </summary>
        [DataMember]
        public Nullable<long> SourceSearchAreaId { get; set; }

        [DataMember]
        public string UserQuery { get; set; }

        [DataMember]
        public List<AddressDetailModel> AddressDetails { get; set; }

        /// <summary>
        /// Optional distance in miles, held as a decimal so that values such as 0.5 keep their
        /// exact decimal form.
        /// </summary>
        [DataMember]
        public Nullable<decimal> ExpandAreaInMiles { get; set; }

        /// <summary>
        /// The viewport members (bounding box, centroid, zoom level) are independent of the search
        /// area geometry members below; nothing here keeps the two groups consistent.
        /// </summary>
        [DataMember]
        public GeoRectangleModel MapBoundingBox { get; set; }

        [DataMember]
        public GeoPointModel MapCentroid { get; set; }

        [DataMember]
        public Nullable<int> MapZoomLevel { get; set; }

        [DataMember]
        public GeoRectangleModel SearchAreaBoundingRectangle { get; set; }

        [DataMember]
        public GeoPointModel SearchAreaCentroid { get; set; }

        /// <summary>
        /// List of polygons that may be null. ToString tells a null list apart from an empty one,
        /// which prints as "&lt;list with count 0&gt;".
        /// </summary>
        [DataMember]
        public List<GeoPolygonModel> SearchAreaMapPolygons { get; set; }

        /// <summary>
        /// Only for Map Search Area.
        /// </summary>
        [DataMember]
        public GeoRectangleModel SearchAreaBoundingRectangleFromMapPolygons { get; set; }

        [DataMember]
        public string AsStringWithAddressType { get; set; }

        [DataMember]
        public string AsUnambiguousString { get; set; }

        [DataMember]
        public string AsShortString { get; set; }

        /// <summary>
        /// Nullable, so an area without a stored id serializes as nil.
        /// </summary>
        [DataMember]
        public Nullable<long> SearchAreaId { get; set; }

        [DataMember]
        public SearchAreaType SearchAreaType { get; set; }

        [DataMember]
        public string AreaName { get; set; }

        [DataMember]
        public string StandardizedQuery { get; set; }

        /// <summary>
        /// The three timestamps are non-nullable DateTime values. An unset one therefore holds
        /// DateTime.MinValue and prints that way.
        /// </summary>
        [DataMember]
        public DateTime CreatedDateTime { get; set; }

        [DataMember]
        public DateTime LastModifiedDateTime { get; set; }

        [DataMember]
        public DateTime LastUsedDateTime { get; set; }

        [DataMember]
        public string AsString { get; set; }

        [DataMember]
        public string AsStringWithSearchAreaType { get; set; }

        /// <summary>
        /// User defined, transient property used by the front-end to help identify the Pins on the map that belong to a specific Query in the case where multiple search areas are being displayed.
        /// </summary>
        [DataMember]
        public object Tag { get; set; }

        /// <returns>A string that represents the current object.</returns>
        public override string ToString()
        {
            // Geometry and Tag show only as null or "<object>", and lists show only their count.
            // This keeps the line short even for large polygon sets. Dates use the current
            // culture's format.
            return "SearchAreaModel { SearchAreaCategory: " + this.SearchAreaCategory.ToString() + ", SourceSearchAreaId: " + this.SourceSearchAreaId.ToString() + ", UserQuery: " + UserQuery + ", AddressDetails: " + (this.AddressDetails == null ? "null" : "<list with count " + this.AddressDetails.Count.ToString() + ">") + ", ExpandAreaInMiles: " + this.ExpandAreaInMiles.ToString() + ", MapBoundingBox: " + (this.MapBoundingBox == null ? "null" : "<object>") + ", MapCentroid: " + (this.MapCentroid == null ? "null" : "<object>") + ", MapZoomLevel: " + this.MapZoomLevel.ToString() + ", SearchAreaBoundingRectangle: " + (this.SearchAreaBoundingRectangle == null ? "null" : "<object>") + ", SearchAreaCentroid: " + (this.SearchAreaCentroid == null ? "null" : "<object>") + ", SearchAreaMapPolygons: " + (this.SearchAreaMapPolygons == null ? "null" : "<list with count " + this.SearchAreaMapPolygons.Count.ToString() + ">") + ", SearchAreaBoundingRectangleFromMapPolygons: " + (this.SearchAreaBoundingRectangleFromMapPolygons == null ? "null" : "<object>") + ", AsStringWithAddressType: " + AsStringWithAddressType + ", AsUnambiguousString: " + AsUnambiguousString + ", AsShortString: " + AsShortString + ", SearchAreaId: " + this.SearchAreaId.ToString() + ", SearchAreaType: " + this.SearchAreaType.ToString() + ", AreaName: " + AreaName + ", StandardizedQuery: " + StandardizedQuery + ", CreatedDateTime: " + this.CreatedDateTime.ToString() + ", LastModifiedDateTime: " + this.LastModifiedDateTime.ToString() + ", LastUsedDateTime: " + this.LastUsedDateTime.ToString() + ", AsString: " + AsString + ", AsStringWithSearchAreaType: " + AsStringWithSearchAreaType + ", Tag: " + (this.Tag == null ? "null" : "<object>") + " }";
        }
    }
}
