/*
 * Sort order, with 0 unassigned and -1 unknown.
 */
namespace ZENDENIX.Mobile.Shared.Sdk
{
    public enum SortDirection
    {
        NotAssigned = 0,
        Ascending = 1,
        Descending = 2,
        Unknown = -1
    }
}
