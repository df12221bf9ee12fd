/*
 * Carries two session strings, Domain and Candy, as a data contract. ToString prints both values
 * in full, so either can appear in any log that uses it.
 */
using System.Runtime.Serialization;

namespace ZENDENIX.Mobile.Shared.Sdk
{
    [DataContract(Namespace = "http://www.propertydata.example/Services/")]
    public class SessionViewModel
    {
        [DataMember]
        public string Domain { get; set; }

        [DataMember]
        public string Candy { get; set; }

        /// <returns>A string that represents the current object.</returns>
        public override string ToString()
        {
            return "SessionViewModel { Domain: " + Domain + ", Candy: " + Candy + " }";
        }
    }
}
