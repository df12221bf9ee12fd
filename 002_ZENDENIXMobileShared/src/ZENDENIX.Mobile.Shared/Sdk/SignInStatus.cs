/*
 * Sign-in outcomes; Success is 0 and therefore the default value, while every failure reason is a
 * positive code.
 */
namespace ZENDENIX.Mobile.Shared.Sdk
{
    public enum SignInStatus
    {
        Success = 0,
        PasswordOrEmailInvalid = 1,
        AccountLockedOut = 2,
        AccountDisabled = 3,
        NrdsInactive = 4,
        NrdsIdNotFound = 5,
        NrdsNoAccess = 6,
        Expired = 7,
        AgentIdInvalid = 8,
        ParentAccountIsInvalid = 9,
        AssistantDisallowed = 10
    }
}
