namespace ZENDENIX.Mobile.Shared
{
    /// <summary>
    /// The tax records of a property, one facet per assessment year.
    /// </summary>
    public class TaxRecordsList : ActiveFacetedList<string>
    {
    }
}
