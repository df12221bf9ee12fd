/*
 * Report option kinds with explicit numbers; NotSet is -1, so the default value 0 is Parameter.
 */
namespace ZENDENIX.Mobile.Shared
{
    public enum ReportConfigurationOptionType
    {
        NotSet = -1,
        Parameter = 0,
        Section = 1,
        Element = 2,
        SubElement = 3,
        CustomPage = 4,
        Main = 5
    }
}
