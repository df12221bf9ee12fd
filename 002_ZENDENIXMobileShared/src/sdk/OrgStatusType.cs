namespace ZENDENIX.Mobile.Shared.Sdk
{
    public enum OrgStatusType
    {
        Valid = 1,
        NotImplemented = 2,
        NotPartnered = 3,
        Other = 4
    }
}
