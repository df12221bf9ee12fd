/*
 * Records one traffic count: its year, whether it is an estimate, a level category, the count
 * value, and three texts describing the count type.
 */
using System.Runtime.Serialization;

namespace ZENDENIX.Mobile.Shared.Sdk
{
    [DataContract(Namespace = "http://www.propertydata.example/Services/")]
    public class TrafficCountViewModel
    {
        [DataMember]
        public int Year { get; set; }

        /// <summary>
        /// True marks the count as an estimate; Count itself carries no such marker.
        /// </summary>
        [DataMember]
        public bool IsEstimate { get; set; }

        [DataMember]
        public TrafficCountLevel Level { get; set; }

        /// <summary>
        /// A non-nullable int, so a zero count cannot be told apart from an absent one.
        /// </summary>
        [DataMember]
        public int Count { get; set; }

        [DataMember]
        public string TrafficCountTypeAbbreviation { get; set; }

        [DataMember]
        public string TrafficCountTypeDescription { get; set; }

        [DataMember]
        public string TrafficCountTypeLongDescription { get; set; }

        /// <returns>A string that represents the current object.</returns>
        public override string ToString()
        {
            // Booleans print as "True" or "False", and Level prints by its enum name.
            return "TrafficCountViewModel { Year: " + this.Year.ToString() + ", IsEstimate: " + this.IsEstimate.ToString() + ", Level: " + this.Level.ToString() + ", Count: " + this.Count.ToString() + ", TrafficCountTypeAbbreviation: " + TrafficCountTypeAbbreviation + ", TrafficCountTypeDescription: " + TrafficCountTypeDescription + ", TrafficCountTypeLongDescription: " + TrafficCountTypeLongDescription + " }";
        }
    }
}
