/*
 * Wraps the report type model, adding a NotApplicable flag and a fixed comp-analysis entry. The
 * copy constructor takes six fields from a model, and the CompAnalysis factory builds a
 * seller-report entry with preset name, description and sample page count.
 */
using ZENDENIX.Mobile.Shared.Sdk;

namespace ZENDENIX.Mobile.Shared
{
    public class ReportTypeView: ReportTypeViewModel
    {
        public ReportTypeView()
        {
        }

        /// <summary>
        /// model must be non-null; NotApplicable starts false.
        /// </summary>
        public ReportTypeView(ReportTypeViewModel model)
        {
            Name = model.Name;
            Abbreviation = model.Abbreviation;
            Description = model.Description;
            ReportType = model.ReportType;
            SortOrder = model.SortOrder;
            SamplePageCount = model.SamplePageCount;
        }

        public bool NotApplicable { get; set; }

        /// <summary>
        /// Abbreviation and SortOrder stay at their defaults here.
        /// </summary>
        public static ReportTypeView CompAnalysis()
        {
            return new ReportTypeView
            {
                ReportType = ReportType.ResidentialSellersReport,
                Name = "Create Comp Analysis",
                Description =
                    "The Seller's Report is a tool for listing presentations. It reviews the subject "
                    + "property, shows the condition of the local market, presents comparable properties for side-by-side "
                    + "comparison, recommends a pricing strategy and shows estimated seller proceeds.",
                SamplePageCount = 75
            };
        }
    }
}
