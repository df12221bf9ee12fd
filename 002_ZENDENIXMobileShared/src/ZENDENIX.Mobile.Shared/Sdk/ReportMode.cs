/*
 * Report modes numbered 1 through 4, with no zero member.
 */
namespace ZENDENIX.Mobile.Shared.Sdk
{
    public enum ReportMode
    {
        Residential = 1,
        Commercial = 2,
        School = 3,
        Land = 4
    }
}
