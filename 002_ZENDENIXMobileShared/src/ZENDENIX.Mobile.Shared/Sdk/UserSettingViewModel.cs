/*
 * Carries one user setting as a key and value string pair, plus separate residential and
 * commercial default values.
 */
using System.Runtime.Serialization;

namespace ZENDENIX.Mobile.Shared.Sdk
{
    [DataContract(Namespace = "http://www.propertydata.example/Services/")]
    public class UserSettingViewModel
    {
        [DataMember]
        public string Key { get; set; }

        [DataMember]
        public string Value { get; set; }

        /// <summary>
        /// Both defaults travel side by side; choosing between them is left to whoever reads the
        /// contract.
        /// </summary>
        [DataMember]
        public string ResidentialDefaultValue { get; set; }

        [DataMember]
        public string CommercialDefaultValue { get; set; }

        /// <returns>A string that represents the current object.</returns>
        public override string ToString()
        {
            return "UserSettingViewModel { Key: " + Key + ", Value: " + Value + ", ResidentialDefaultValue: " + ResidentialDefaultValue + ", CommercialDefaultValue: " + CommercialDefaultValue + " }";
        }
    }
}
