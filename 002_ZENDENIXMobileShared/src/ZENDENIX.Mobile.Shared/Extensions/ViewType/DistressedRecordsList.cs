namespace ZENDENIX.Mobile.Shared
{
    /// <summary>
    /// The distressed (foreclosure) records of a property, one facet per recording date.
    /// </summary>
    public class DistressedRecordsList : ActiveFacetedList<string>
    {
    }
}
