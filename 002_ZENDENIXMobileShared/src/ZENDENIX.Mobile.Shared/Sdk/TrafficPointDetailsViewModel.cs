/*
 * Details one traffic point: its street, two alternative cross-street references (one labelled
 * estimate, one published), each with a direction and a distance in miles, and the list of counts
 * taken there.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace ZENDENIX.Mobile.Shared.Sdk
{
    [DataContract(Namespace = "http://www.propertydata.example/Services/")]
    public class TrafficPointDetailsViewModel
    {
        /// <summary>
        /// A flag sent alongside the other members; nothing here clears them when it is false.
        /// </summary>
        [DataMember]
        public bool HasDetail { get; set; }

        [DataMember]
        public string Street { get; set; }

        [DataMember]
        public string EstimateCrossStreet { get; set; }

        [DataMember]
        public string EstimateCrossStreetDirection { get; set; }

        /// <summary>
        /// Nullable decimal, so a missing distance serializes as nil rather than 0.
        /// </summary>
        [DataMember]
        public Nullable<decimal> EstimateDistanceFromCrossStreetInMiles { get; set; }

        [DataMember]
        public string PublishedCrossStreet { get; set; }

        [DataMember]
        public string PublishedCrossStreetDirection { get; set; }

        [DataMember]
        public Nullable<decimal> PublishedDistanceFromCrossStreetInMiles { get; set; }

        /// <summary>
        /// Counts for this point, one TrafficCountViewModel per entry. The list may be null.
        /// </summary>
        [DataMember]
        public List<TrafficCountViewModel> TrafficCounts { get; set; }

        /// <returns>A string that represents the current object.</returns>
        public override string ToString()
        {
            // Distances print as empty text when null, and the counts list shows only its size,
            // e.g. three counts give "<list with count 3>".
            return "TrafficPointDetailsViewModel { HasDetail: " + this.HasDetail.ToString() + ", Street: " + Street + ", EstimateCrossStreet: " + EstimateCrossStreet + ", EstimateCrossStreetDirection: " + EstimateCrossStreetDirection + ", EstimateDistanceFromCrossStreetInMiles: " + this.EstimateDistanceFromCrossStreetInMiles.ToString() + ", PublishedCrossStreet: " + PublishedCrossStreet + ", PublishedCrossStreetDirection: " + PublishedCrossStreetDirection + ", PublishedDistanceFromCrossStreetInMiles: " + this.PublishedDistanceFromCrossStreetInMiles.ToString() + ", TrafficCounts: " + (this.TrafficCounts == null ? "null" : "<list with count " + this.TrafficCounts.Count.ToString() + ">") + " }";
        }
    }
}
