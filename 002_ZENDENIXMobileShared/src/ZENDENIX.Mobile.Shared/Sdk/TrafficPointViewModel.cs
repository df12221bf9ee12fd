/*
 * Places one traffic point on a map: its id, its count level and its geographic point.
 */
using System.Runtime.Serialization;

namespace ZENDENIX.Mobile.Shared.Sdk
{
    [DataContract(Namespace = "http://www.propertydata.example/Services/")]
    public class TrafficPointViewModel
    {
        [DataMember]
        public int TrafficPointId { get; set; }

        [DataMember]
        public TrafficCountLevel Level { get; set; }

        [DataMember]
        public GeoPointModel Point { get; set; }

        /// <returns>A string that represents the current object.</returns>
        public override string ToString()
        {
            // Point shows only as null or "<object>", so its coordinates do not appear in the
            // output.
            return "TrafficPointViewModel { TrafficPointId: " + this.TrafficPointId.ToString() + ", Level: " + this.Level.ToString() + ", Point: " + (this.Point == null ? "null" : "<object>") + " }";
        }
    }
}
