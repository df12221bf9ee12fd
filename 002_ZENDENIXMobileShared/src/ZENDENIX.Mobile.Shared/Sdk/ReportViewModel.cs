/*
 * Extends the shared report base data contract with a request time and delivery settings. ToString
 * covers only the members declared here, not inherited ones.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace ZENDENIX.Mobile.Shared.Sdk
{
    [DataContract(Namespace = "http://www.propertydata.example/Services/")]
    public class ReportViewModel : ReportBaseViewModel
    {
        [DataMember]
        public Nullable<DateTime> RequestDateTime { get; set; }

        [DataMember]
        public ReportDeliveryMethod DeliveryMethod { get; set; }

        [DataMember]
        public bool DeliveryCCUser { get; set; }

        [DataMember]
        public List<string> DeliveryRecipientEmails { get; set; }

        /// <returns>A string that represents the current object.</returns>
        public override string ToString()
        {
            // Nullable.ToString returns an empty string when there is no value, so a null
            // RequestDateTime prints as empty text. The recipient list is summarized by count,
            // e.g. two addresses give "<list with count 2>", so the addresses themselves never
            // appear in this string.
            return "ReportViewModel { RequestDateTime: " + this.RequestDateTime.ToString() + ", DeliveryMethod: " + this.DeliveryMethod.ToString() + ", DeliveryCCUser: " + this.DeliveryCCUser.ToString() + ", DeliveryRecipientEmails: " + (this.DeliveryRecipientEmails == null ? "null" : "<list with count " + this.DeliveryRecipientEmails.Count.ToString() + ">") + " }";
        }
    }
}
