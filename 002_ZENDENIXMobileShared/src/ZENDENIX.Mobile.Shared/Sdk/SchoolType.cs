/*
 * School types; Any and NotAssigned both equal 0 and cannot be told apart at runtime.
 */
namespace ZENDENIX.Mobile.Shared.Sdk
{
    public enum SchoolType
    {
        Any = 0,
        NotAssigned = 0,
        Public = 1,
        Charter = 2,
        Private = 3,
        Unknown = -1
    }
}
