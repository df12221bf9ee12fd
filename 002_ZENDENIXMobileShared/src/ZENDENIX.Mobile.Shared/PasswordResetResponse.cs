/*
 * Holds a password change status and the login email it concerns.
 */
namespace ZENDENIX.Mobile.Shared
{
    public class PasswordResetResponse
    {
        public Sdk.ChangePasswordStatus Status { get; set; }
        public string LoginEmail { get; set; }
    }
}
