namespace ZENDENIX.Mobile.Shared.Sdk
{
    public enum PropertyMode
    {
        NotAssigned = 0x0,
        All = 0x0,
        Residential = 0x1,
        Commercial = 0x2,
        Unused = -2,
        Unknown = -1
    }
}
