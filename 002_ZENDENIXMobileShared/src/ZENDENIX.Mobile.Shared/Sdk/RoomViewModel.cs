/*
 * Carries a room's name, features and dimensions as free-form strings in a data contract. ToString
 * prints them as they are, with null shown as empty text.
 */
using System.Runtime.Serialization;

namespace ZENDENIX.Mobile.Shared.Sdk
{
    [DataContract(Namespace = "http://www.propertydata.example/Services/")]
    public class RoomViewModel
    {
        [DataMember]
        public string Room { get; set; }

        [DataMember]
        public string Features { get; set; }

        [DataMember]
        public string Dimensions { get; set; }

        /// <returns>A string that represents the current object.</returns>
        public override string ToString()
        {
            return "RoomViewModel { Room: " + Room + ", Features: " + Features + ", Dimensions: " + Dimensions + " }";
        }
    }
}
