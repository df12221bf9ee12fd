/*
 * Organization status values; Other is declared last but holds 4, between NotPartnered and
 * Secondary.
 */
namespace ZENDENIX.Mobile.Shared.Sdk
{
    public enum OrgStatusType
    {
        Valid = 1,
        NotImplemented = 2,
        NotPartnered = 3,
        Secondary = 5,
        BoardDirect = 6,
        Cie = 7,
        Other = 4
    }
}
