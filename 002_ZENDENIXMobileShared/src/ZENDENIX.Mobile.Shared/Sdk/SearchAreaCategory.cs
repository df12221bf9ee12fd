/*
 * Search area categories, with 0 unassigned and -1 unknown.
 */
namespace ZENDENIX.Mobile.Shared.Sdk
{
    public enum SearchAreaCategory
    {
        NotAssigned = 0,
        Uncategorized = 1,
        FederalEconomicAreaReport = 2,
        LocalEconomicAreaReport = 3,
        DataToolsReport = 4,
        Unknown = -1
    }
}
