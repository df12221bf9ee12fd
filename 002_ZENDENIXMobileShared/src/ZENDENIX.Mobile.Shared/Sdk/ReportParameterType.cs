/*
 * Input kinds a report parameter can take; 0 marks unassigned, -1 unknown, and 1 through 12
 * concrete kinds.
 */
namespace ZENDENIX.Mobile.Shared.Sdk
{
    public enum ReportParameterType
    {
        NotAssigned = 0,
        BooleanCheckbox = 1,
        Integer = 2,
        EnumCollectionCheckbox = 3,
        Text = 4,
        Dropdown = 5,
        MultiLineText = 6,
        PhotoSelector = 7,
        NumericalRange = 8,
        BooleanOptions = 9,
        EnumCollectionOptions = 10,
        Lookup = 11,
        Location = 12,
        Unknown = -1
    }
}
