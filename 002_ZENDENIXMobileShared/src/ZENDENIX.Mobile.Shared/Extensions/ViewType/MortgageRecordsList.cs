namespace ZENDENIX.Mobile.Shared
{
    /// <summary>
    /// The mortgage records of a property, one facet per recording date.
    /// </summary>
    public class MortgageRecordsList : ActiveFacetedList<string>
    {
    }
}
