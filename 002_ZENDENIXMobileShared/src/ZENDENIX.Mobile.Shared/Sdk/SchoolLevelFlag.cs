/*
 * Bit flags for school levels; Any (0x7) equals Elementary | Middle | High, so levels can be
 * combined and tested with bitwise operators.
 */
namespace ZENDENIX.Mobile.Shared.Sdk
{
    public enum SchoolLevelFlag
    {
        NotAssigned = 0x0,
        Elementary = 0x1,
        Middle = 0x2,
        High = 0x4,
        Any = 0x7,
        Unknown = -1
    }
}
