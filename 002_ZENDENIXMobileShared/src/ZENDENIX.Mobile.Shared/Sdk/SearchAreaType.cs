/*
 * Search area kinds 1 through 9, plus 0 for unassigned and -1 for unknown.
 */
namespace ZENDENIX.Mobile.Shared.Sdk
{
    public enum SearchAreaType
    {
        NotAssigned = 0,
        AdHocArea = 1,
        SavedArea = 2,
        SharedArea = 3,
        PopularArea = 4,
        HomeArea = 5,
        HomePartArea = 6,
        SavedSearchArea = 7,
        SharedSearchArea = 8,
        PopularSearchArea = 9,
        Unknown = -1
    }
}
