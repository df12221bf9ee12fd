/*
 * Report option categories numbered implicitly, so NotSet is 0 and is the default value.
 */
namespace ZENDENIX.Mobile.Shared
{
    public enum ReportConfigurationOptionCategory
    {
        NotSet,
        Section,
        CoverPage,
        MobileNotes,
        All,
        Options,
        Pictures,
        Maps
    }
}
