/*
 * Describes one report type as a data contract: display texts, the ReportType value, a sort
 * position and a sample page count. ToString flattens all of them into one line.
 */
using System.Runtime.Serialization;

namespace ZENDENIX.Mobile.Shared.Sdk
{
    [DataContract(Namespace = "http://www.propertydata.example/Services/")]
    public class ReportTypeViewModel
    {
        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string Abbreviation { get; set; }

        [DataMember]
        public string Description { get; set; }

        [DataMember]
        public ReportType ReportType { get; set; }

        [DataMember]
        public int SortOrder { get; set; }

        [DataMember]
        public int SamplePageCount { get; set; }

        /// <returns>A string that represents the current object.</returns>
        public override string ToString()
        {
            // A null string concatenates as empty text, so a missing Name prints as "Name: ,".
            // Enum values print by name, or as their number if the value is undefined.
            return "ReportTypeViewModel { Name: " + Name + ", Abbreviation: " + Abbreviation + ", Description: " + Description + ", ReportType: " + this.ReportType.ToString() + ", SortOrder: " + SortOrder.ToString() + ", SamplePageCount: " + SamplePageCount.ToString() + " }";
        }
    }
}
