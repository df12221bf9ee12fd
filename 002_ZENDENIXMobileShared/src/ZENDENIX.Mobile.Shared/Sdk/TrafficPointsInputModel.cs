/*
 * Request parameters for fetching traffic points: a map bounding box, an optional center and
 * radius, and the count levels to include.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace ZENDENIX.Mobile.Shared.Sdk
{
    [DataContract(Namespace = "http://www.propertydata.example/Services/")]
    public class TrafficPointsInputModel
    {
        /// <summary>
        /// Required parameter.
        /// </summary>
        [DataMember]
        public GeoRectangleModel MapBoundingBox { get; set; }

        /// <summary>
        /// Centroid and RadiusInMiles are separate optional members; nothing here requires one when
        /// the other is set.
        /// </summary>
        [DataMember]
        public GeoPointModel Centroid { get; set; }

        [DataMember]
        public Nullable<decimal> RadiusInMiles { get; set; }

        /// <summary>
        /// A list of levels. A null list and an empty list are distinct values on the wire.
        /// </summary>
        [DataMember]
        public List<TrafficCountLevel> TrafficCountLevels { get; set; }

        /// <returns>A string that represents the current object.</returns>
        public override string ToString()
        {
            // A null radius prints as empty text, and the levels list prints only by count.
            return "TrafficPointsInputModel { MapBoundingBox: " + (this.MapBoundingBox == null ? "null" : "<object>") + ", Centroid: " + (this.Centroid == null ? "null" : "<object>") + ", RadiusInMiles: " + this.RadiusInMiles.ToString() + ", TrafficCountLevels: " + (this.TrafficCountLevels == null ? "null" : "<list with count " + this.TrafficCountLevels.Count.ToString() + ">") + " }";
        }
    }
}
