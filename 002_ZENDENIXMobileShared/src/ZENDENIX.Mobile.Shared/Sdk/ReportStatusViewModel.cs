/*
 * Carries a single report status across the service boundary as a data contract, and renders it as
 * one line of text through ToString.
 */
using System.Runtime.Serialization;

namespace ZENDENIX.Mobile.Shared.Sdk
{
    [DataContract(Namespace = "http://www.propertydata.example/Services/")]
    public class ReportStatusViewModel
    {
        [DataMember]
        public ReportStatus ReportStatus { get; set; }

        /// <returns>A string that represents the current object.</returns>
        public override string ToString()
        {
            return "ReportStatusViewModel { ReportStatus: " + this.ReportStatus.ToString() + " }";
        }
    }
}
