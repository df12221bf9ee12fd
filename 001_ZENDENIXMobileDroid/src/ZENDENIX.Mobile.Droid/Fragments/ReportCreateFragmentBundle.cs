/*
 * Holds the report wizard state and the analytics source label that each step passes forward.
 */
using ZENDENIX.Mobile.Shared;

namespace ZENDENIX.Mobile.Droid.Fragments
{
    public class ReportCreateFragmentBundle : FragmentBundle
    {
        public ReportConfigurationState State { get; set; }

        // For analytics 'Source' field
        public string Source { get; set; }
    }
}
