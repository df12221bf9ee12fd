/*
 * Lets callers read how many lists an implementer currently counts as active.
 */
namespace ZENDENIX.Mobile.Shared
{
    public interface IActiveFacetedList
    {
        int ActiveListCount { get; }
    }
}
