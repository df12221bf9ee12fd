/*
 * Pairs a property search result with a school, both fixed at construction, while Report stays
 * null until a caller assigns it.
 */
using ZENDENIX.Mobile.Shared;
using ZENDENIX.Mobile.Shared.Sdk;

using Java.Lang;

namespace ZENDENIX.Mobile.Droid
{
    public class ReportStatusSummary
    {
        public ReportStatusSummary(PropertySearchResultView property, SchoolViewModel school)
        {
            Property = property;
            School = school;
        }

        public PropertySearchResultView Property { get; private set; }
        public SchoolViewModel School { get; private set; }
        public ReportBaseViewModel Report { get; set; }
    }
}
